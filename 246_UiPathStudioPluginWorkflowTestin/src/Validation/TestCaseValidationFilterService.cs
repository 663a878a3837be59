/*
 * Decides which project items workflow validation checks: every item except test case files marked
 * as ignored.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Contracts.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Shared.Validation.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Testing.Validation
{
    internal sealed class TestCaseValidationFilterService : IWorkflowValidationFilterService
    {
        public bool NeedsValidation(IProjectItem target)
        {
            // Items that are not test case files always need validation.
            return target is not ITestCaseFileProjectItem testCaseProjectItem || !testCaseProjectItem.IsIgnored;
        }
    }
}
