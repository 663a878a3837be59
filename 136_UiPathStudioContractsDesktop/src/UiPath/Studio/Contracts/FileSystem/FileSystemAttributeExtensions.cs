using System.IO;
using System.IO.Abstractions;

namespace UiPath.Studio.Contracts.FileSystem
{
    public static class FileSystemAttributeExtensions
    {
        /// <summary>Takes the attribute (such as read-only) off the file, when it has it.</summary>
        public static void ClearFlag(this IFileSystem fileSystem, string path, FileAttributes flag)
        {
            var attributes = fileSystem.File.GetAttributes(path);
            if ((attributes & flag) != 0)
            {
                fileSystem.File.SetAttributes(path, attributes & ~flag);
            }
        }
    }
}
