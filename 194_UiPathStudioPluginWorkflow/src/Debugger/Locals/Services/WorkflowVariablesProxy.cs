/*
 * Forwards variable and property queries for a workflow to the IWorkflowVariablesService held as
 * InnerService. Every argument passes through unchanged, and the returned arrays come back as they
 * are.
 */
using UiPath.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Locals.Models;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Locals.Services
{
    internal class WorkflowVariablesProxy : MarshalByRefServiceProxyBase<IWorkflowVariablesService>, IWorkflowVariablesService
    {
        public WorkflowVariablesProxy(IAppDomainController appDomainController) : base(appDomainController)
        {
        }

        public VariableDescription[] GetVariablesInScope(string workflowId, string activityId = null)
        {
            return this.InnerService.GetVariablesInScope(workflowId, activityId);
        }

        /// <summary>
        /// The default category combines the Workflow and Activity flags, so callers that omit it
        /// ask for both kinds of properties.
        /// </summary>
        public VariableDescription[] GetProperties(string workflowId, string activityId = null, VariableCategory category = VariableCategory.Workflow | VariableCategory.Activity)
        {
            return this.InnerService.GetProperties(workflowId, activityId, category);
        }
    }
}
