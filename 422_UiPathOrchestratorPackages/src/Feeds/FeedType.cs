namespace UiPath.Orchestrator.Packages.Feeds
{
    /// <summary>
    /// What a feed holds: the processes or the libraries of its owner.
    /// </summary>
    public enum FeedType
    {
        Processes,
        Library,
    }
}
