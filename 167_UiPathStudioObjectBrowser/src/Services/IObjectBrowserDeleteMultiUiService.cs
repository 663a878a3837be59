namespace UiPath.Studio.ObjectBrowser.Services
{
    /// <summary>
    /// Offers the delete action of several selected nodes of an object tree.
    /// </summary>
    public interface IObjectBrowserDeleteMultiUiService : IObjectBrowserMultiUiService
    {
    }
}
