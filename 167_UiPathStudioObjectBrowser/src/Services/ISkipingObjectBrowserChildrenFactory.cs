namespace UiPath.Studio.ObjectBrowser.Services
{
    /// <summary>
    /// The children factory of the local tree, which skips the application version level.
    /// </summary>
    public interface ISkipingObjectBrowserChildrenFactory : IObjectBrowserChildrenFactory
    {
    }
}
