using System;
using System.IO;
using System.Linq;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow
{
    /// <summary>
    /// The path and name helpers that the plug-in's files use on strings: relative paths, path
    /// comparison, extensions, separators, and class names made from file names.
    /// </summary>
    public static class StringPathExtensions
    {
        /// <summary>
        /// The path relative to basePath (the path itself when it is not under basePath).
        /// </summary>
        public static string GetPathRelativeTo(this string path, string basePath)
        {
            return path.MakeRelative(basePath);
        }

        /// <summary>
        /// True when the path is basePath or lies under it.
        /// </summary>
        public static bool IsPathEqualOrBaseOf(this string basePath, string path)
        {
            return basePath.IsPathEqual(path) || basePath.IsPathBaseOf(path);
        }

        /// <summary>
        /// The text with the extension appended, unless it already ends with it.
        /// </summary>
        public static string AddExtension(this string path, string extension)
        {
            if (path == null || string.IsNullOrEmpty(extension) || path.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
            {
                return path;
            }

            return path + extension;
        }

        /// <summary>
        /// The path written with the platform's own directory separator only.
        /// </summary>
        public static string EnforcePrimaryDirectorySeparator(this string path)
        {
            return path?.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// A class name made from the text: each character that a class name can't hold becomes
        /// the replacement, and a leading digit gets the replacement in front.
        /// </summary>
        public static string ToValidClassName(this string name, char replacement = '_')
        {
            if (string.IsNullOrEmpty(name))
            {
                return replacement.ToString();
            }

            var className = new string(name.Select(c => char.IsLetterOrDigit(c) || c == '_' ? c : replacement).ToArray());
            return char.IsDigit(className[0]) ? replacement + className : className;
        }
    }
}
