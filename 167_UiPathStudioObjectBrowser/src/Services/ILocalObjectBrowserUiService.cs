namespace UiPath.Studio.ObjectBrowser.Services
{
    /// <summary>
    /// Offers the context menu actions of a selected node of the object browser's local (project) tree.
    /// </summary>
    public interface ILocalObjectBrowserUiService : IObjectBrowserUiService
    {
    }
}
