namespace UiPath.Studio.Contracts.FileSystem
{
    /// <summary>The extended file system as the services below the desktop see it.</summary>
    public interface IExtendedFileSystemBase
    {
    }
}
