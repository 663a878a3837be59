using System;
using System.IO;

namespace UiPath.Project
{
    /// <summary>
    /// Compares file system paths as the file system sees them: full paths, separators unified,
    /// trailing separators ignored, case ignored.
    /// </summary>
    public static class PathExtensions
    {
        public static bool IsPathEqual(this string path, string other)
        {
            if (path == null || other == null)
            {
                return path == other;
            }

            return string.Equals(Normalize(path), Normalize(other), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True when path lies beneath basePath; a path is not its own base.
        /// </summary>
        public static bool IsPathBaseOf(this string basePath, string path)
        {
            if (basePath == null || path == null)
            {
                return false;
            }

            var root = Normalize(basePath) + Path.DirectorySeparatorChar;
            return Normalize(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private static string Normalize(string path)
        {
            return Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar))
                .TrimEnd(Path.DirectorySeparatorChar);
        }
    }
}
