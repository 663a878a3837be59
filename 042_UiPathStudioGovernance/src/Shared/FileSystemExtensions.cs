using System;
using System.IO.Abstractions;

namespace UiPath.Studio.Shared
{
    internal static class FileSystemExtensions
    {
        /// <summary>
        /// Deletes the file if it exists; a failure is traced, not thrown.
        /// </summary>
        public static void TryDeleteFile(this IFileSystem fileSystem, string path)
        {
            try
            {
                if (fileSystem.File.Exists(path))
                {
                    fileSystem.File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.ToString());
            }
        }
    }
}
