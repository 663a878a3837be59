using System.Threading.Tasks;
using UiPath.Shared.Workflow;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Debugger.Common.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Project.Client.Ipc.Services;

namespace UiPath.Studio.Plugin.Workflow.Execution.Services
{
    /// <summary>
    /// The shell's finder and navigator of the debugged workflows: forwards each call to the
    /// designer endpoint in the project process (<see cref="IDesignerDebugService"/>). The
    /// synchronous members wait for the answer; highlighting is not waited for.
    /// </summary>
    internal sealed class DesignerDebugProxy(IProjectProcessController processController)
        : OneWayShellEndpointBase<IDesignerDebugService>(processController), IDesignerFindService, IDesignerNavigator
    {
        public WorkflowLocationDetails GetSelectableLocationDetails(string workflowId, string activityId) =>
            RemoteExecute(s => s.GetSelectableLocationDetails(workflowId, activityId), nameof(GetSelectableLocationDetails))
                .GetAwaiter().GetResult();

        public Task<CompositeActivityId> GetParentActivityId(string workflowId, CompositeActivityId activityId) =>
            RemoteExecute(s => s.GetParentActivityId(workflowId, activityId), nameof(GetParentActivityId));

        public void Highlight(WorkflowHighlight highlight) =>
            _ = RemoteExecute(s => s.Highlight(highlight), nameof(Highlight));

        public void ClearHighlighting(string workflowId) =>
            _ = RemoteExecute(s => s.ClearHighlighting(workflowId), nameof(ClearHighlighting));
    }
}
