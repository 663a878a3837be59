/*
 * Declares a lookup that returns the file extension for a given path.
 */
namespace UiPath.Studio.App.Desktop.Browser.Interfaces
{
    public interface IFileExtensionService
    {
        string GetFileExtension(string path);
    }
}
