/*
 * Narrows the shared global-exception-handler file filter so that test case files and mock files
 * are never accepted, even when the base filter would accept them.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Plugin.Workflow.QA.Project.ProjectItems;

namespace UiPath.Studio.Plugin.Workflow.QA.Services
{
    internal class GlobalExceptionHandlerTestCaseFilterService : GlobalExceptionHandlerFileFilterService
    {
        public override bool IsSupported(IProjectItem projectItem)
        {
            return base.IsSupported(projectItem) &&
                   !(projectItem is TestCaseFileProjectItem) &&
                   !(projectItem is MockFileProjectItem);
        }
    }
}
