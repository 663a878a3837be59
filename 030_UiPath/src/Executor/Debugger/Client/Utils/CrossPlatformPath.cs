using System;
using System.IO;
using System.Linq;

namespace UiPath.Executor.Debugger.Client.Utils
{
    /// <summary>
    /// Paths that travel between a Windows and a Unix machine: both separators are accepted, and a
    /// path is rebased from one project folder to another ignoring case and separator form.
    /// </summary>
    public static class CrossPlatformPath
    {
        private static readonly char[] Separators = { '\\', '/' };

        public static string ConvertToUnixPath(string path) => path?.Replace('\\', '/');

        /// <summary>The orchestrator's bucket paths use backslashes.</summary>
        public static string ConvertToOrchestratorPath(string path) => path?.Replace('/', '\\');

        public static string Combine(params string[] parts) =>
            ConvertToUnixPath(Path.Combine(parts.Select(p => p ?? string.Empty).ToArray()));

        public static string GetFileName(string path) =>
            path?.Substring(path.LastIndexOfAny(Separators) + 1);

        public static string GetDirectoryName(string path)
        {
            var index = path?.LastIndexOfAny(Separators) ?? -1;
            return index < 0 ? string.Empty : path.Substring(0, index);
        }

        /// <summary>The path moved from under fromFolder to under toFolder; a path outside fromFolder is returned as is.</summary>
        public static string RebasePath(string path, string fromFolder, string toFolder)
        {
            if (path == null || fromFolder == null || toFolder == null)
                return path;
            var from = ConvertToUnixPath(fromFolder).TrimEnd('/');
            var unixPath = ConvertToUnixPath(path);
            if (!unixPath.Equals(from, StringComparison.OrdinalIgnoreCase) && !unixPath.StartsWith(from + "/", StringComparison.OrdinalIgnoreCase))
                return path;
            return ConvertToUnixPath(toFolder).TrimEnd('/') + unixPath.Substring(from.Length);
        }
    }
}
