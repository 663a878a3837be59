namespace UiPath.Studio.ObjectBrowser.Services
{
    /// <summary>
    /// Offers the context menu actions of a selected node of the object browser's machine (shared) tree.
    /// </summary>
    public interface IMachineObjectBrowserUiService : IObjectBrowserUiService
    {
    }
}
