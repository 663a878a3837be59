/*
 * A workflow folder item in the project tree whose rename and delete permissions also depend on
 * the project service. Renaming is allowed only while the project can be edited, and deletion
 * needs both the base folder's own check and an editable project. The other constructor arguments
 * go straight to the base folder item.
 */
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems.Process;

namespace UiPath.Studio.Plugin.Workflow.QA.Project.ProjectItems
{
    internal class TestCaseFolderProjectItem : WorkflowFolderProjectItem, IQueryCanRename, IQueryCanDelete, ITestItem
    {
        private readonly IProjectService _projectService;

        public TestCaseFolderProjectItem(FileSystemProjectItemEnumerator projectItemEnumerator,
            IExtendedFileSystem fileSystem,
            IProjectItem parent,
            string path,
            IWorkflowFolderItemEditService editService,
            IProjectService projectService,
            System.Predicate<string> canModify)
            : base(projectItemEnumerator, fileSystem, parent, path, editService, canModify)
        {
            _projectService = projectService;
        }

        public bool CanRename()
        {
            return _projectService.CanEditProject();
        }

        public override bool CanDelete()
        {
            // The base check runs first, so the project service is not queried when the folder
            // itself refuses deletion.
            return base.CanDelete() && _projectService.CanEditProject();
        }
    }
}
