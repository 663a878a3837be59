namespace System.IO.Abstractions
{
    /// <summary>
    /// Paths of folders as the studio compares and stores them.
    /// </summary>
    public static class PathResolutionExtensions
    {
        /// <summary>The folder's full path, without a trailing separator (a drive's or the file system's root keeps its own).</summary>
        public static string ResolveDirectoryPath(this IPath path, string directory)
        {
            if (string.IsNullOrEmpty(directory))
            {
                return directory;
            }

            var fullPath = path.GetFullPath(directory);
            var root = path.GetPathRoot(fullPath);
            var trimmed = fullPath.TrimEnd(path.DirectorySeparatorChar, path.AltDirectorySeparatorChar);
            return trimmed.Length < (root?.Length ?? 0) ? root : trimmed;
        }
    }
}
