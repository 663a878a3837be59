namespace UiPath.Orchestrator.Packages.Feeds
{
    /// <summary>
    /// What a feed holds: the processes or the libraries of its owner, or those of one folder
    /// (a personal workspace's feed is a process folder feed).
    /// </summary>
    public enum FeedType
    {
        Processes,
        Library,
        ProcessFolder,
        LibraryFolder,
    }
}
