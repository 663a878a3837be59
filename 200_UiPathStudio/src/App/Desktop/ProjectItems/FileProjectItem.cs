using System.IO;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.ProjectItems;

namespace UiPath.Studio.App.Desktop.ProjectItems
{
    /// <summary>
    /// A file of the project, named after its file name.
    /// </summary>
    public class FileProjectItem : ProjectItemBase, IFileProjectItem
    {
        public FileProjectItem(IProjectItem parent, string path, System.Predicate<string> checkCanModify = null)
            : base(parent)
        {
            Location = path;
            Name = Path.GetFileName(path);
            _checkCanModify = checkCanModify;
        }

        public override ProjectItemType ProjectItemType => ProjectItemType.File;
    }
}
