namespace UiPath.Studio.ObjectBrowser.Services
{
    /// <summary>
    /// Offers the delete action of a selected node of an object tree.
    /// </summary>
    public interface IObjectBrowserDeleteUiService : IObjectBrowserUiService
    {
    }
}
