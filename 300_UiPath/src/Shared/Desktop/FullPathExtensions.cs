using System.IO;

namespace UiPath.Shared.Desktop
{
    internal static class FullPathExtensions
    {
        /// <summary>
        /// The full path of a path; null or empty comes back unchanged.
        /// </summary>
        public static string ConvertToFullPath(this string path)
            => string.IsNullOrEmpty(path) ? path : Path.GetFullPath(path);
    }
}
