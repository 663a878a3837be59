namespace UiPath.Studio.ObjectBrowser.Services
{
    /// <summary>
    /// Offers the context menu actions of a selected node of the object browser's add dialog's tree.
    /// </summary>
    public interface IAddDialogObjectBrowserUiService : IObjectBrowserUiService
    {
    }
}
