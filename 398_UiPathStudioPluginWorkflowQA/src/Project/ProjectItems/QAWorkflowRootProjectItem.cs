/*
 * Root item of the project tree. It uses the test automation icon when the project is a
 * QAProjectModel; for any other project the icon stays null.
 */
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.QA.Project.ProjectTypes;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.Project.ProjectItems
{
    internal class QAWorkflowRootProjectItem : WorkflowRootProjectItem
    {
        private const string QAWorkflowProjectRootUri = "TestAutomationRootIcon";

        public QAWorkflowRootProjectItem(FileSystemProjectItemEnumerator projectItemEnumerator, IProjectItemFactory factory, IExtendedFileSystem fileSystem, IWorkflowProjectModel project)
            : base(projectItemEnumerator, factory, fileSystem, project)
        {
            if (project is QAProjectModel)
            {
                IconUri = QAWorkflowProjectRootUri;
            }
        }

        /// <summary>
        /// A get-only override, so it can only be set in the constructor, and non-QA projects get
        /// null instead of the base class's icon.
        /// </summary>
        public override string IconUri { get; }
    }
}
