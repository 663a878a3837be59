using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.ObjectBrowser.SourceControl.Services.Interfaces
{
    /// <summary>
    /// Refreshes the object browser when source control changes the status of the library's files.
    /// </summary>
    public interface IObjectBrowserStatusListener : ISourceControlStatusListener
    {
    }
}
