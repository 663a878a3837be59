using System;
using System.IO.Abstractions;

namespace UiPath.Studio.Shared
{
    public static class FileSystemExtensions
    {
        /// <summary>
        /// Deletes the folder with all it holds; false when there is no such folder or it can't be deleted
        /// (such as a file still in use).
        /// </summary>
        public static bool TryDeleteFolder(this IFileSystem fileSystem, string path)
        {
            if (string.IsNullOrEmpty(path) || !fileSystem.Directory.Exists(path))
            {
                return false;
            }

            try
            {
                fileSystem.Directory.Delete(path, true);
                return true;
            }
            catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException)
            {
                System.Diagnostics.Trace.TraceWarning($"Could not delete {path}: {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// Copies the folder with its files and subfolders; the destination and its subfolders are
        /// created as needed.
        /// </summary>
        public static void DirectoryCopy(this IFileSystem fileSystem, string source, string destination)
        {
            fileSystem.Directory.CreateDirectory(destination);
            foreach (var file in fileSystem.Directory.GetFiles(source))
            {
                fileSystem.File.Copy(file, fileSystem.Path.Combine(destination, fileSystem.Path.GetFileName(file)));
            }

            foreach (var directory in fileSystem.Directory.GetDirectories(source))
            {
                fileSystem.DirectoryCopy(directory, fileSystem.Path.Combine(destination, fileSystem.Path.GetFileName(directory)));
            }
        }

        /// <summary>
        /// The same, leaving out the folders and files that the filters match (true: left out); with
        /// <paramref name="overwrite"/> the files copied replace those already in the destination.
        /// </summary>
        public static void DirectoryCopy(this IFileSystem fileSystem, string source, string destination,
            Func<DirectoryInfoBase, bool> isDirectoryFiltered, Func<FileInfoBase, bool> isFileFiltered, bool overwrite = false)
        {
            fileSystem.Directory.CreateDirectory(destination);
            foreach (var file in fileSystem.Directory.GetFiles(source))
            {
                if (!isFileFiltered((FileInfoBase)fileSystem.FileInfo.New(file)))
                {
                    fileSystem.File.Copy(file, fileSystem.Path.Combine(destination, fileSystem.Path.GetFileName(file)), overwrite);
                }
            }

            foreach (var directory in fileSystem.Directory.GetDirectories(source))
            {
                if (!isDirectoryFiltered((DirectoryInfoBase)fileSystem.DirectoryInfo.New(directory)))
                {
                    fileSystem.DirectoryCopy(directory, fileSystem.Path.Combine(destination, fileSystem.Path.GetFileName(directory)), isDirectoryFiltered, isFileFiltered, overwrite);
                }
            }
        }
    
        /// <summary>Creates the folder (and its parents) when it doesn't exist.</summary>
        public static void EnforceDirectory(this IFileSystem fileSystem, string path) => fileSystem.Directory.CreateDirectory(path);

        /// <summary>
        /// Deletes each of the folders that holds no file, once its empty subfolders are deleted; folders that hold
        /// files stay.
        /// </summary>
        public static void DeleteEmptyDirectories(this IFileSystem fileSystem, System.Collections.Generic.IEnumerable<string> directories)
        {
            foreach (var directory in System.Linq.Enumerable.ToList(directories))
            {
                fileSystem.DeleteEmptyDirectories(fileSystem.Directory.EnumerateDirectories(directory));
                if (!System.Linq.Enumerable.Any(fileSystem.Directory.EnumerateFileSystemEntries(directory)))
                {
                    fileSystem.Directory.Delete(directory);
                }
            }
        }
    }
}
