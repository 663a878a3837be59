using UiPath.Studio.Contracts;

namespace UiPath.Studio.ObjectBrowser.Services
{
    /// <summary>
    /// Shows, hides and focuses the object browser's tool window.
    /// </summary>
    public interface IObjectBrowserWindowManagementService
    {
        ICommandBase FocusObjectBrowserSearchCommand { get; }

        void EnableObjectBrowser(bool enable);

        void FocusObjectBrowser();

        void FocusProjectReferences();
    }
}
