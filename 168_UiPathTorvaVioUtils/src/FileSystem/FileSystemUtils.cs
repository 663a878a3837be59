using System.IO;

namespace UiPath.TorvaVio.Utils.FileSystem
{
    internal static class FileSystemUtils
    {
        /// <summary>
        /// The path of the zip archive that stands for a file: its extension becomes .zip, so a path
        /// that already names the archive stays as it is.
        /// </summary>
        public static string RenameToZip(this string path)
        {
            return Path.ChangeExtension(path, ".zip");
        }

        /// <summary>
        /// The name with every character that a file name cannot hold replaced by an underscore.
        /// </summary>
        public static string SanitizeFileName(this string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            var invalid = Path.GetInvalidFileNameChars();
            var characters = name.ToCharArray();
            for (var i = 0; i < characters.Length; i++)
            {
                if (System.Array.IndexOf(invalid, characters[i]) >= 0)
                {
                    characters[i] = '_';
                }
            }

            return new string(characters);
        }

        /// <summary>
        /// Creates the folder that holds the given file path, with its parents, unless it exists.
        /// </summary>
        public static void CreateDirectoryIfNotExists(string filePath)
        {
            var directory = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        /// <summary>
        /// A path under the current directory becomes relative to it; any other path is given
        /// back as it is.
        /// </summary>
        public static string TryMakePathRelativeToCurrentDirectory(string path)
        {
            if (string.IsNullOrEmpty(path) || !Path.IsPathRooted(path))
                return path;

            var current = Path.GetFullPath(Directory.GetCurrentDirectory()).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(current, System.StringComparison.OrdinalIgnoreCase)
                ? fullPath.Substring(current.Length)
                : path;
        }
    }
}
