namespace UiPath.Orchestrator.Packages.Feeds
{
    /// <summary>
    /// Names of the feeds that every tenant (and the host, for shared libraries) has.
    /// </summary>
    public static class StandardFeeds
    {
        public const string Processes = "Processes";
        public const string Libraries = "Libraries";

        /// <summary>
        /// The names as stored in <see cref="UiPackageFeed.NormalizedName"/>.
        /// </summary>
        public static readonly string ProcessesNormalized = UiPackageFeed.NormalizeFeedName(Processes);
        public static readonly string LibrariesNormalized = UiPackageFeed.NormalizeFeedName(Libraries);
    }
}
