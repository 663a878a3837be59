using System.Collections.Generic;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.FileSystem;

namespace UiPath.Studio.App.Desktop.FileSystem.Interfaces
{
    /// <summary>
    /// A cached view of the visible folders and files under the project's folder, read again in the
    /// background.
    /// </summary>
    public interface IFileSystemBackgroundEnumerator
    {
        /// <summary>The refresh started last.</summary>
        Task Task { get; }

        /// <summary>Raised with the files added and removed each time a new view is taken.</summary>
        event AsyncEventHandler<FilesChangedEventArgs> FilesChanged;

        void Setup(string rootDirectory);

        void Clear();

        void FireRefresh();

        void PushRefresh();

        Task Refresh();

        IReadOnlyCollection<IDirectoryInfo> GetDirectories(string directory);

        IReadOnlyCollection<IFileInfo> GetFiles(string directory);

        IReadOnlyCollection<string> GetAllCachedVisibleFilesPaths();
    }
}
