/*
 * Contract for getting a file path by extension filter, or a folder path.
 */
namespace UiPath.Form.Host.Local.Interface
{
    public interface IFilePathHandler
    {
        string GetFilePath(string extensionFilterString);
        string GetFolderPath();
    }
}
