/*
 * Returns variable descriptions for a workflow, either those in scope or its properties filtered
 * by category; activityId defaults to null and category defaults to All.
 */
using UiPath.Studio.Plugin.Workflow.Debugger.Locals.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Locals.Services
{
    public interface IWorkflowVariablesService
    {
        VariableDescription[] GetVariablesInScope(string workflowId, string activityId = null);

        VariableDescription[] GetProperties(string workflowId, string activityId = null, VariableCategory category = VariableCategory.All);
    }
}
