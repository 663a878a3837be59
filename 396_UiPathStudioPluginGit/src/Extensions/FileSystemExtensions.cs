/*
 * Turns relative paths into full paths under a parent folder. Each path is joined with the file
 * system's path combiner, and alternate separators are replaced with the primary one, so
 * forward-slash paths come out in native form; the sequence is evaluated lazily.
 */
namespace UiPath.Studio.Plugin.Git.Extensions
{
    using System.Collections.Generic;
    using System.IO.Abstractions;
    using System.Linq;

    internal static class FileSystemExtensions
    {
        public static IEnumerable<string> GetFullPaths(this IFileSystem fileSystem,
            string parentFolder, IEnumerable<string> relativePaths)
        {
            return relativePaths.Select(
                path => fileSystem.Path
                              .Combine(parentFolder, path)
                              .Replace(fileSystem.Path.AltDirectorySeparatorChar, fileSystem.Path.DirectorySeparatorChar));
        }
    }
}
