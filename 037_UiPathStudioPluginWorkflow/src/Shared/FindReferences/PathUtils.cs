using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UiPath.Studio.Plugin.Workflow.Shared.FindReferences
{
    public static class PathUtils
    {
        /// <summary>
        /// The path relative to the root folder ("Main.xaml", "Flows\Sub.xaml") when it lies under
        /// it (ignoring case); any other text is returned as it is.
        /// </summary>
        public static string BuildRootRelativePath(string path, string root)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(root))
            {
                return path;
            }

            var rootWithSeparator = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var normalizedPath = path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            var normalizedRoot = rootWithSeparator.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            return normalizedPath.StartsWith(normalizedRoot, StringComparison.OrdinalIgnoreCase)
                ? normalizedPath.Substring(normalizedRoot.Length)
                : path;
        }

        /// <summary>The names from the root down, joined as one path ("Main > Sequence > Click"); empty names are left out.</summary>
        public static string BuildTreePath(IEnumerable<string> names)
        {
            return string.Join(TreePathSeparator, (names ?? Enumerable.Empty<string>()).Where(n => !string.IsNullOrEmpty(n)));
        }

        private const string TreePathSeparator = " > ";
    }
}
