using System.IO;

namespace UiPath.Studio.Shared.Interfaces
{
    /// <summary>
    /// The file operations of the studio's own data files (layouts, caches), so that they can be
    /// given another file system.
    /// </summary>
    public interface IFileService
    {
        bool FileExists(string path);

        string ReadAllText(string path);

        void WriteAllText(string path, string contents);

        /// <summary>Creates the folder where it is missing.</summary>
        void EnforceDirectory(string path);

        void SetDirectoryAttributes(string path, FileAttributes attributes);
    }
}
