namespace UiPath.Studio.ObjectBrowser.Services
{
    /// <summary>
    /// Offers the context menu actions of a selected node of the object browser's local (project) tree,
    /// and its add command (the tree's add button runs it).
    /// </summary>
    public interface ILocalObjectBrowserUiService : IObjectBrowserUiService, IAddCommandCapable
    {
    }
}
