using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems.Process;

namespace UiPath.Studio.Plugin.Workflow.QA.Project.ProjectItems
{
    /// <summary>
    /// The project's Mocks folder, or a folder under it: the folder of the mock files, which the mocking
    /// commands (synchronizing all its mocks) act on.
    /// </summary>
    public class MockingFolderProjectItem : WorkflowFolderProjectItem, ITestItem
    {
        public MockingFolderProjectItem(FileSystemProjectItemEnumerator projectItemEnumerator,
            IExtendedFileSystem fileSystem,
            IProjectItem parent,
            string path,
            IWorkflowFolderItemEditService editService,
            System.Predicate<string> canModify = null)
            : base(projectItemEnumerator, fileSystem, parent, path, editService, canModify)
        {
        }

        public override ProjectItemType ProjectItemType => ProjectItemType.MockingFolder;
    }
}
