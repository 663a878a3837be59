using System.Threading.Tasks;
using UiPath.Shared.Workflow;
using UiPath.Studio.Plugin.Workflow.Shared.Debugger.Common.Models;

namespace UiPath.Studio.Plugin.Workflow.Execution.Services
{
    /// <summary>
    /// Finds activities in the open workflows' designers for the debugger: the place a run stands
    /// at, as the designer can select it, and the activity that holds another.
    /// </summary>
    public interface IDesignerFindService
    {
        /// <summary>The nearest place at or above the activity that the designer can select.</summary>
        WorkflowLocationDetails GetSelectableLocationDetails(string workflowId, string activityId);

        /// <summary>The activity that holds the one given; null when it has none.</summary>
        Task<CompositeActivityId> GetParentActivityId(string workflowId, CompositeActivityId activityId);
    }
}
