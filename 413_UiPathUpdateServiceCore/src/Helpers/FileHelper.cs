namespace UiPath.UpdateService.Core.Helpers
{
    internal static class FileHelper
    {
        /// <summary>
        /// Opens the file for reading without locking it, so a file that another process still writes
        /// (an installer's log) can be read, and deleted, meanwhile.
        /// </summary>
        public static Stream OpenUnsafe(this string path)
        {
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
        }
    }
}
