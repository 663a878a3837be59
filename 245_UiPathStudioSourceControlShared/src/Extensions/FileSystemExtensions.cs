/*
 * Returns the full path of a directory's parent through the abstract file system, or null when
 * there is no parent or the lookup throws, tracing the exception.
 */
using System.IO.Abstractions;
using UiPath.Shared;

namespace UiPath.Studio.SourceControl.Shared.Extensions
{
    public static class FileSystemExtensions
    {
        public static string TryGetDirectoryParent(this IFileSystem fileSystem, string directory)
        {
            try
            {
                return fileSystem.DirectoryInfo.FromDirectoryName(directory)?.Parent?.FullName;
            }
            catch (System.Exception ex)
            {
                ex.Trace(nameof(TryGetDirectoryParent));
            }

            return null;
        }
    }
}
