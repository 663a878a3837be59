using System;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems.Process
{
    /// <summary>
    /// A folder of a workflow project's tree. Its children are made by the factory of the tree it
    /// sits in, which it takes from its parent.
    /// </summary>
    public class WorkflowFolderProjectItem : FolderProjectItem, IWorkflowFolderProjectItem, IQueryCanDelete
    {
        protected readonly IExtendedFileSystem _fileSystem;
        protected readonly IWorkflowFolderItemEditService _editService;

        public WorkflowFolderProjectItem(FileSystemProjectItemEnumerator projectItemEnumerator, IExtendedFileSystem fileSystem, IProjectItem parent,
            string path, IWorkflowFolderItemEditService editService, Predicate<string> canModify = null)
            : base(projectItemEnumerator, FactoryOf(parent), parent, path, canModify)
        {
            _fileSystem = fileSystem;
            _editService = editService;
        }

        /// <summary>The factory of the tree that the folder belongs to.</summary>
        internal IProjectItemFactory Factory => _factory;

        public virtual bool CanDelete() => _editService.CanDelete(this);

        private static IProjectItemFactory FactoryOf(IProjectItem parent)
        {
            return parent switch
            {
                WorkflowFolderProjectItem folder => folder.Factory,
                WorkflowRootProjectItem root => root.Factory,
                _ => null
            };
        }
    }
}
