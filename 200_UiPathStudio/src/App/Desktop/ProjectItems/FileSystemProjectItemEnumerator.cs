using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UiPath.Studio.App.FileSystem.Interfaces;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.Desktop.ProjectItems
{
    /// <summary>
    /// Lists the items of a folder of the project from the file system's cached view: its folders,
    /// then its files, each sorted by name.
    /// </summary>
    public class FileSystemProjectItemEnumerator
    {
        private readonly IFileSystemBackgroundEnumerator _fileSystemEnumerator;

        public FileSystemProjectItemEnumerator(IFileSystemBackgroundEnumerator fileSystemEnumerator)
        {
            _fileSystemEnumerator = fileSystemEnumerator;
        }

        public IEnumerable<IProjectItem> GetChildren(IProjectItem parent, IProjectItemFactory factory)
        {
            var folders = _fileSystemEnumerator.GetDirectories(parent.Location)
                .Where(d => !d.Attributes.HasFlag(FileAttributes.Hidden))
                .OrderBy(d => d.Name, StringComparer.CurrentCultureIgnoreCase)
                .Select(d => (IProjectItem)factory.CreateFolderProjectItem(parent, d.FullName));
            var files = _fileSystemEnumerator.GetFiles(parent.Location)
                .Where(f => !f.Attributes.HasFlag(FileAttributes.Hidden))
                .OrderBy(f => f.Name, StringComparer.CurrentCultureIgnoreCase)
                .Select(f => (IProjectItem)factory.CreateFileProjectItem(parent, f.FullName));
            return folders.Concat(files);
        }
    }
}
