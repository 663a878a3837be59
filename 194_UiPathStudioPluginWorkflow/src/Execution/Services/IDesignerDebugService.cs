using System.Threading.Tasks;
using UiPath.Shared.Workflow;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Debugger.Common.Models;

namespace UiPath.Studio.Plugin.Workflow.Execution.Services
{
    /// <summary>
    /// The project process's side of the debugger's designer calls: finding activities in an open
    /// workflow's designer and highlighting them there. An unknown workflow gives null (nothing done).
    /// </summary>
    public interface IDesignerDebugService
    {
        Task<WorkflowLocationDetails> GetSelectableLocationDetails(string workflowId, string activityId);

        Task<CompositeActivityId> GetParentActivityId(string workflowId, CompositeActivityId activityId);

        Task<Void> Highlight(WorkflowHighlight highlight);

        Task<Void> ClearHighlighting(string workflowId);
    }
}
