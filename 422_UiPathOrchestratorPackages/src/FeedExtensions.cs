using UiPath.Orchestrator.Packages.Feeds;

namespace UiPath.Orchestrator.Packages
{
    public static class FeedExtensions
    {
        /// <summary>
        /// Whether this server stores the feed's packages itself.
        /// </summary>
        public static bool IsInternal(this IFeed feed) => feed.FeedInfo is InternalFeedInfo;

        /// <summary>
        /// The address a client gives to reach the feed: an external feed's own URL, else the
        /// service index of the server's NuGet v3 routes for the feed's id under the given root URL.
        /// </summary>
        public static string GetFeedAddress(this IFeed feed, string rootUrl)
        {
            if (feed.FeedInfo is ExternalFeedInfo external)
            {
                return external.Url.AbsoluteUri;
            }

            return $"{rootUrl?.TrimEnd('/')}/v3/{feed.FeedInfo.Id}/index.json";
        }

        /// <summary>
        /// Whether the feed belongs to a folder (a personal workspace's feed is one too).
        /// </summary>
        public static bool IsFolderHierarchyFeed(this FeedInfo feedInfo) =>
            feedInfo.Purpose == FeedType.ProcessFolder || feedInfo.Purpose == FeedType.LibraryFolder;

        /// <summary>
        /// Whether the feed is the host's (shared) libraries feed.
        /// </summary>
        public static bool IsHostLibrariesFeed(FeedInfo feedInfo) =>
            feedInfo.Tenant == null && feedInfo.Purpose == FeedType.Library;

        public static bool IsPersonalWorkspaceFeed(this FeedInfo feedInfo) =>
            feedInfo.Purpose == FeedType.ProcessFolder && feedInfo.IsPersonalWorkspace;
    }
}
