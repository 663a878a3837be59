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

        /// <summary>
        /// The path relative to basePath, without a leading separator (the path itself when it is
        /// not under basePath).
        /// </summary>
        public static string MakeRelative(this string path, string basePath)
        {
            var relative = path.GetPartialPathRelativeTo(basePath);
            return relative == "\\" ? string.Empty : relative;
        }

        /// <summary>The name without the extension when it ends in it (case aside); else the name.</summary>
        public static string RemoveExtension(string name, string extension)
        {
            return !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(extension) && name.EndsWith(extension, System.StringComparison.OrdinalIgnoreCase)
                ? name.Substring(0, name.Length - extension.Length)
                : name;
        }

        /// <summary>The path relative to basePath, with a leading separator when <paramref name="withLeadingSeparator"/>.</summary>
        public static string MakeRelative(this string path, string basePath, bool withLeadingSeparator)
        {
            var relative = path.MakeRelative(basePath);
            return withLeadingSeparator ? System.IO.Path.DirectorySeparatorChar + relative : relative;
        }

        /// <summary>
        /// The part of the path below basePath, without a leading separator; a single backslash for basePath
        /// itself; the path itself when it is not under basePath.
        /// </summary>
        public static string GetPartialPathRelativeTo(this string path, string basePath)
        {
            if (path.IsPathEqual(basePath))
            {
                return "\\";
            }

            if (!basePath.IsPathBaseOf(path))
            {
                return path;
            }

            return Normalize(path).Substring(Normalize(basePath).Length).TrimStart(Path.DirectorySeparatorChar);
        }

        private static string Normalize(string path)
        {
            return Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar))
                .TrimEnd(Path.DirectorySeparatorChar);
        }
    }
}
