using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems;

namespace UiPath.Studio.Plugin.Workflow.QA.Extensions
{
    /// <summary>
    /// The test case behind an open document.
    /// </summary>
    internal static class ProjectServiceExtensions
    {
        /// <summary>
        /// The document's project item when it is a test case file; null for any other document, or none.
        /// </summary>
        public static TestCaseFileProjectItem DocumentAsTestCaseFile(this IProjectService projectService, IDocument document)
        {
            if (projectService == null || document == null)
            {
                return null;
            }

            return projectService.GetProjectItemForDocument(document) as TestCaseFileProjectItem;
        }
    }
}
