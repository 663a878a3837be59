using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems
{
    /// <summary>
    /// The top node of a workflow project's tree: the project folder, whose children the tree's
    /// factory makes from the files and folders in it.
    /// </summary>
    public class WorkflowRootProjectItem : RootProjectItem
    {
        public WorkflowRootProjectItem(FileSystemProjectItemEnumerator projectItemEnumerator, IProjectItemFactory factory, IExtendedFileSystem fileSystem, IProject project)
            : base(projectItemEnumerator, factory, fileSystem, project)
        {
        }

        /// <summary>The factory of the tree, which the folders below take.</summary>
        internal IProjectItemFactory Factory => _factory;

        public override IReadOnlyCollection<IProjectItem> GetChildren(bool refresh = false)
        {
            if (_children == null || refresh)
            {
                _children = _projectItemEnumerator.GetChildren(this, _factory).ToList();
            }

            return _children;
        }
    }
}
