namespace UiPath.Orchestrator.Packages
{
    /// <summary>
    /// Makes the feed instance that serves the packages of a feed described by its info.
    /// </summary>
    public interface IFeedFactory
    {
        IFeed Create(FeedInfo feedInfo);
    }
}
