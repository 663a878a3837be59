namespace UiPath.Orchestrator.Packages.Feeds
{
    /// <summary>
    /// Names of the feeds that every tenant (and the host, for shared libraries) has.
    /// </summary>
    public static class StandardFeeds
    {
        public const string Processes = "Processes";
        public const string Libraries = "Libraries";
    }
}
