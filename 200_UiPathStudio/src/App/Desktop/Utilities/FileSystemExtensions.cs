using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.App.Desktop.Utilities
{
    public static class FileSystemExtensions
    {
        /// <summary>
        /// The files under the folder that match the pattern; a folder that can't be listed (no access,
        /// gone meanwhile) is skipped with its files, instead of ending the listing.
        /// </summary>
        public static IEnumerable<string> EnumerateFilesSafe(this IDirectory directory, string path, string searchPattern, SearchOption searchOption)
        {
            var pending = new Stack<string>();
            pending.Push(path);
            while (pending.Count > 0)
            {
                var folder = pending.Pop();
                string[] files;
                string[] folders;
                try
                {
                    files = directory.GetFiles(folder, searchPattern);
                    folders = searchOption == SearchOption.AllDirectories ? directory.GetDirectories(folder) : new string[0];
                }
                catch (Exception e) when (e is UnauthorizedAccessException || e is IOException)
                {
                    continue;
                }

                foreach (var file in files)
                {
                    yield return file;
                }

                foreach (var child in folders)
                {
                    pending.Push(child);
                }
            }
        }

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
