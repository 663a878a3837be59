/*
 * Answers variable and property queries by finding the designer for a workflow id and asking that
 * designer's IDocumentVariablesService. Both methods repeat the same lookup and pass the activity
 * id straight through; GetProperties also passes the category.
 */
using UiPath.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Locals.Models;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Variables;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Locals.Services
{
    class WorkflowVariablesService : MarshalByRefServiceBase, IWorkflowVariablesService
    {
        private readonly IDesignerRepository _workflowRepository;

        public WorkflowVariablesService(IDesignerRepository workflowRepository)
        {
            _workflowRepository = workflowRepository;
        }

        public VariableDescription[] GetVariablesInScope(string workflowId, string activityId = null)
        {
            var designer = _workflowRepository.GetDesigner(workflowId);
            // If the designer is null or is not an IServiceContainer, the conditional access
            // yields null, and the method returns null rather than an empty array.
            var documentVarsSrv = (designer as IServiceContainer)?.GetService<IDocumentVariablesService>();
            return documentVarsSrv?.GetVariablesInScope(activityId);
        }

        public VariableDescription[] GetProperties(string workflowId, string activityId = null, VariableCategory category = VariableCategory.Workflow | VariableCategory.Activity)
        {
            var designer = _workflowRepository.GetDesigner(workflowId);
            var documentVarsSrv = (designer as IServiceContainer)?.GetService<IDocumentVariablesService>();
            return documentVarsSrv?.GetProperties(activityId, category);
        }
    }
}
