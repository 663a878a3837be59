namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    /// <summary>
    /// The node view model of an object tree's UI element.
    /// </summary>
    public interface IElementViewModel
    {
    }
}
