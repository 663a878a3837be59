using System.Collections.Generic;
using System.IO;
using System.Linq;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.ProjectItems;

namespace UiPath.Studio.App.Desktop.ProjectItems
{
    /// <summary>
    /// A folder of the project; its children are its visible folders, then its files, each sorted by name.
    /// </summary>
    public class FolderProjectItem : ProjectItemBase, IFolderProjectItem
    {
        protected readonly FileSystemProjectItemEnumerator _projectItemEnumerator;
        protected readonly IProjectItemFactory _factory;

        public FolderProjectItem(FileSystemProjectItemEnumerator projectItemEnumerator, IProjectItemFactory factory, IProjectItem parent, string path, System.Predicate<string> checkCanModify = null)
            : base(parent)
        {
            _projectItemEnumerator = projectItemEnumerator;
            _factory = factory;
            Location = path;
            Name = Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            _checkCanModify = checkCanModify;
        }

        public override ProjectItemType ProjectItemType => ProjectItemType.Folder;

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
