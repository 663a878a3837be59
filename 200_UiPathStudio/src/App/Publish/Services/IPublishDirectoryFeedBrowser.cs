namespace UiPath.Studio.App.Publish.Services
{
    /// <summary>
    /// Lets the user pick the folder of a local feed.
    /// </summary>
    public interface IPublishDirectoryFeedBrowser
    {
        /// <summary>The folder picked; null when the picker is not confirmed.</summary>
        string GetFeed(string feedUrl, string lastDirectory);
    }
}
