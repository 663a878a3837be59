using System.IO;

namespace UiPath.Project
{
    /// <summary>
    /// A path stored relative to a folder (a project's), made absolute again.
    /// </summary>
    public static class PathAbsoluteExtensions
    {
        /// <summary>The path under the base folder when it is relative; a rooted path (or no base) stays as it is.</summary>
        public static string MakeAbsolute(this string path, string basePath)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(basePath) || Path.IsPathRooted(path))
            {
                return path;
            }
            return Path.GetFullPath(Path.Combine(basePath, path));
        }
    }
}
