using UiPath.Orchestrator.Resources.Server;

namespace UiPath.Orchestrator.Localization
{
    /// <summary>
    /// The server's user messages, by the names that localizable messages carry.
    /// </summary>
    public static class Messages
    {
        public static string PackageNotFound => Resource.ResourceManager.GetString(nameof(PackageNotFound), Resource.Culture);

        public static string NotSupportedByExternalFeeds => Resource.ResourceManager.GetString(nameof(NotSupportedByExternalFeeds), Resource.Culture);

        public static string FeedNotFound => Resource.ResourceManager.GetString(nameof(FeedNotFound), Resource.Culture);
    }
}
