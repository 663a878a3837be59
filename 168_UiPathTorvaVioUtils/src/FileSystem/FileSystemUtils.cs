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
    }
}
