using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.App.Desktop.Utilities
{
    public static class FileSystemExtensions
    {
        /// <summary>
        /// Asks the file system's access handlers (source control among them) for write access to the
        /// file before it is changed; false when they refuse or the user cancels. A file system
        /// without access handlers allows every edit.
        /// </summary>
        public static async Task<bool> BeginEditAsync(this IExtendedFileSystem fileSystem, string path, IOutputLoggerService outputLoggerService = null)
        {
            if (!(fileSystem is IFileSystemOperations operations))
            {
                return true;
            }

            var result = await operations.BeginAccessAsync(new BeginAccessArgs((FileSystemInfoBase)fileSystem.FileInfo.New(path), AccessMode.ReadWrite));
            return !result.IsCanceled && result.AccessMode == AccessMode.ReadWrite;
        }

        /// <summary>The same for a folder: write access to the folder before what it holds is changed.</summary>
        public static async Task<bool> BeginEditDirectoryAsync(this IExtendedFileSystem fileSystem, string path, IOutputLoggerService outputLoggerService = null)
        {
            var result = await fileSystem.BeginAccessAsync(new BeginAccessArgs((FileSystemInfoBase)fileSystem.DirectoryInfo.New(path), AccessMode.ReadWrite));
            return !result.IsCanceled && result.AccessMode == AccessMode.ReadWrite;
        }
    }
}
