namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    /// <summary>
    /// The node view model of an object's content.
    /// </summary>
    public interface IContentViewModel
    {
    }
}
