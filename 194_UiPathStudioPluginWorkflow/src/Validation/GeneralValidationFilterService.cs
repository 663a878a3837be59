/*
 * Accepts every project item, so no item is excluded from workflow validation.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Validation.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Validation
{
    internal sealed class GeneralValidationFilterService : IWorkflowValidationFilterService
    {
        public bool NeedsValidation(IProjectItem target)
        {
            return true;
        }
    }
}
