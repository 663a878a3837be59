/*
 * Validation filter that validates every project item except test case files marked ignored.
 * Anything that is not a TestCaseFileProjectItem, null included, needs validation, and a test case
 * needs it only when IsIgnored is false.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems.Process;
using UiPath.Studio.Plugin.Workflow.Shared.Validation.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.Validation
{
    internal class TestCaseValidationFilterService : IWorkflowValidationFilterService
    {
        public bool NeedsValidation(IProjectItem target)
        {
            var fileProjectItem = target as TestCaseFileProjectItem;
            if (fileProjectItem == null)
            {
                return true;
            }

            return !(fileProjectItem).IsIgnored;
        }
    }
}
