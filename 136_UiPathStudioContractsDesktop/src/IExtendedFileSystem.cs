using System.IO.Abstractions;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// The studio's file system.
    /// </summary>
    public interface IExtendedFileSystem : IFileSystem, UiPath.Studio.Contracts.FileSystem.IServiceRepository, IFileSystemAccessNotification
    {
    }
}
