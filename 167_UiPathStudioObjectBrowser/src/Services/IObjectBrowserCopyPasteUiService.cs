namespace UiPath.Studio.ObjectBrowser.Services
{
    /// <summary>
    /// Offers the copy and paste actions of a selected node of an object tree.
    /// </summary>
    public interface IObjectBrowserCopyPasteUiService : IObjectBrowserUiService
    {
    }
}
