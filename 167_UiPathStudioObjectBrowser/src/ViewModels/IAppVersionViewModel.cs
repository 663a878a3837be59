namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    /// <summary>
    /// The node view model of an object tree's application version.
    /// </summary>
    public interface IAppVersionViewModel
    {
    }
}
