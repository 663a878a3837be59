namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    /// <summary>
    /// The node view model of an object tree's library (a source's root).
    /// </summary>
    public interface ILibraryViewModel
    {
    }
}
