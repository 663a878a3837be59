using System.IO.Abstractions;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// A free path for a new file beside the ones that exist: the name gets "_1", "_2", ... before its extension.
    /// </summary>
    public static class FileSystemUniquePathExtensions
    {
        /// <summary>The path itself when no file or folder is there; else the first free "name_N.ext" in the same folder.</summary>
        public static string GetUniquePathWithUnderscore(this IFileSystem fileSystem, string path)
        {
            if (!fileSystem.File.Exists(path) && !fileSystem.Directory.Exists(path))
            {
                return path;
            }

            var folder = fileSystem.Path.GetDirectoryName(path) ?? string.Empty;
            var name = fileSystem.Path.GetFileNameWithoutExtension(path);
            var extension = fileSystem.Path.GetExtension(path);
            for (var counter = 1; ; counter++)
            {
                var candidate = fileSystem.Path.Combine(folder, $"{name}_{counter}{extension}");
                if (!fileSystem.File.Exists(candidate) && !fileSystem.Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
        }
    }
}
