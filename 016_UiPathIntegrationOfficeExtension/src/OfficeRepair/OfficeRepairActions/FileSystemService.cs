/*
 * Passes file writes, existence checks and deletes straight to System.IO.File; WriteToFile
 * replaces any existing content.
 */
using System.IO;

namespace UiPath.Integration.OfficeExtensions.OfficeRepair.OfficeRepairActions
{
    internal class FileSystemService : IFileSystemService
    {
        public void WriteToFile(string path, string content)
        {
            File.WriteAllText(path, content);
        }
        public bool Exists(string path)
        {
            return File.Exists(path);
        }
        public void Delete(string path)
        {
            File.Delete(path);
        }
    }
}
