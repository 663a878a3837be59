using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;

namespace UiPath.Studio.Contracts
{
    /// <summary>Helpers over the file system that the shell and the plug-ins call.</summary>
    public static class DirectoryExtensions
    {
        /// <summary>Removes the attribute from the folder, and from every file and folder below it.</summary>
        public static void ClearFlagRecursively(this IDirectoryInfo directory, FileAttributes flag)
        {
            directory.Attributes &= ~flag;
            foreach (var entry in directory.EnumerateFileSystemInfos("*", SearchOption.AllDirectories))
            {
                entry.Attributes &= ~flag;
            }
        }

        /// <summary>
        /// Trims the spaces around the names of the path's folders that do not exist yet (the ones that
        /// would be made); the folders that exist keep their names.
        /// </summary>
        public static string TrimSpacesInNewDirectories(this IFileSystem fileSystem, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            var root = fileSystem.Path.GetPathRoot(path) ?? string.Empty;
            var parts = path.Substring(root.Length).Split(fileSystem.Path.DirectorySeparatorChar, fileSystem.Path.AltDirectorySeparatorChar);
            var current = root;
            var exists = true;
            var result = new List<string>();
            foreach (var part in parts)
            {
                var next = fileSystem.Path.Combine(current, part);
                exists = exists && fileSystem.Directory.Exists(next);
                var name = exists ? part : part.Trim();
                result.Add(name);
                current = fileSystem.Path.Combine(current, name);
            }

            return root + string.Join(fileSystem.Path.DirectorySeparatorChar.ToString(), result);
        }
    }
}
