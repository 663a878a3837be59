/*
 * Converts local paths into file URIs, turning backslashes into forward slashes. It strips any
 * existing prefix and trailing slash, and it resolves relative paths against a parent directory,
 * which defaults to the current directory.
 */
using System.IO;

namespace UiPath.ContactCenter.Shared.Utilities
{
    public static class PathUtilities
    {
        private const string FilePrefix = "file://";

        public static string LocalToFilePath(string path)
        {
            return $"{FilePrefix}/{path.Replace('\\', '/')}";
        }

        public static string GetAbsoluteFilePath(string path, string parentDir = null)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            var idx = path.LastIndexOf(FilePrefix);
            if (idx != -1)
            {
                path = path.Substring(idx + FilePrefix.Length);
            }

            if (path.EndsWith("/"))
            {
                path = path.Remove(path.Length - 1);
            }

            if (Path.IsPathRooted(path))
            {
                return FilePrefix + path;
            }

            if (parentDir == null)
            {
                parentDir = Directory.GetCurrentDirectory();
            }

            return FilePrefix + Path.GetFullPath(Path.Combine(parentDir, path)).Replace('\\', '/');
        }
    }
}
