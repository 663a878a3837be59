namespace System.IO.Abstractions
{
    /// <summary>
    /// The file-system library's earlier way of making an item for a path, which the studio's code
    /// calls: the item of the factory's own file system.
    /// </summary>
    public static class FileSystemInfoFactoryExtensions
    {
        public static DirectoryInfoBase FromDirectoryName(this IDirectoryInfoFactory factory, string directoryName)
            => (DirectoryInfoBase)factory.New(directoryName);

        public static FileInfoBase FromFileName(this IFileInfoFactory factory, string fileName)
            => (FileInfoBase)factory.New(fileName);
    }
}
