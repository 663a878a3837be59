using UiPath.Orchestrator.Packages.Feeds;

namespace UiPath.Orchestrator.Packages
{
    public static class FeedInfoExtensions
    {
        /// <summary>
        /// True for the tenant's processes feed (folder feeds have their own purpose).
        /// </summary>
        public static bool IsDefaultProcessesFeed(this FeedInfo feedInfo) => feedInfo.Purpose == FeedType.Processes;
    }
}
