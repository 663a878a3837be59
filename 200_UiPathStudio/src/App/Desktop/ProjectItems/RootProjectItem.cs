/*
 * Top node of the project tree; it has no parent. Its Location is the folder that holds the
 * project file, and its name starts as the project's display name. Rename changes only that
 * in-memory name and always reports success. Children come from the base class.
 */
using System;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.ProjectItems;

namespace UiPath.Studio.App.Desktop.ProjectItems
{
    public class RootProjectItem : ProjectItemBase
    {
        protected readonly FileSystemProjectItemEnumerator _projectItemEnumerator;
        protected readonly IProjectItemFactory _factory;
        protected readonly IExtendedFileSystem _fileSystem;
        protected readonly IProject _project;

        public RootProjectItem(
            FileSystemProjectItemEnumerator projectItemEnumerator,
            IProjectItemFactory factory,
            IExtendedFileSystem fileSystem,
            IProject project) : base(null)
        {
            _projectItemEnumerator = projectItemEnumerator;
            _factory = factory;
            // A null file system is rejected before it is used to derive Location. The project is
            // not checked and is read right below.
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            _project = project;

            Location = _fileSystem.Path.GetDirectoryName(project.FilePath);
            Name = project.DisplayName;
        }

        public override ProjectItemType ProjectItemType => ProjectItemType.Root;

        public override System.Threading.Tasks.Task<bool> Rename(string newName)
        {
            Name = newName;
            return System.Threading.Tasks.Task.FromResult(true);
        }
    }
}
