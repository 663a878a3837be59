using System.Collections.Generic;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.FileSystem;

namespace UiPath.Studio.App.FileSystem.Interfaces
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

        /// <summary>The visible folders under the root in the cached view (the root left out).</summary>
        IReadOnlyCollection<string> GetProjectDirectoriesAsList();
    }

    public static class ProjectFileSystemExtensions
    {
        /// <summary>
        /// The background view of the project's folder, served by the project; null when it serves none.
        /// </summary>
        public static IFileSystemBackgroundEnumerator GetFileSystemEnumerator(this UiPath.Studio.Contracts.IProject project)
        {
            return (project as System.IServiceProvider)?.GetService(typeof(IFileSystemBackgroundEnumerator)) as IFileSystemBackgroundEnumerator;
        }
    }
}
