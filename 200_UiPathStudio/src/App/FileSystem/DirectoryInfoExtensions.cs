using System.IO;
using System.IO.Abstractions;

namespace UiPath.Studio.App.FileSystem
{
    public static class DirectoryInfoExtensions
    {
        /// <summary>Deletes the folder with all it holds, read-only files and folders included.</summary>
        public static void DeleteWithReadOnlyContent(this IDirectoryInfo directory)
        {
            foreach (var item in directory.EnumerateFileSystemInfos("*", SearchOption.AllDirectories))
            {
                item.Attributes &= ~FileAttributes.ReadOnly;
            }

            directory.Attributes &= ~FileAttributes.ReadOnly;
            directory.Delete(true);
        }
    }
}
