namespace UiPath.Studio.Tests.Common
{
    /// <summary>
    /// A mock of the studio's extended file system, with the separate mocks of its parts.
    /// </summary>
    public class ExtendedFileSystemMock : FileSystemMock<IExtendedFileSystem>
    {
    }
}
