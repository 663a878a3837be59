namespace UiPath.Orchestrator.Packages
{
    /// <summary>
    /// A feed whose packages this server stores itself.
    /// </summary>
    public class InternalFeedInfo : FeedInfo
    {
        /// <summary>
        /// The key of the tenant's storage; null for a host feed, which uses the host's key.
        /// </summary>
        public string StorageKey { get; set; }

        /// <summary>
        /// A key that pushes, deletes and relists may give instead of a permission.
        /// </summary>
        public string ApiKey { get; set; }

        /// <summary>
        /// Whether the feed is read without authentication (its API key is then given out).
        /// </summary>
        public bool IsPublic { get; set; }

        public bool AllowPackageOverwrites { get; set; }

        /// <summary>
        /// Without it a delete only unlists the version.
        /// </summary>
        public bool AllowPackageDeletion { get; set; }

        /// <summary>
        /// Whether a pushed package's size and SHA-512 hash are stored with it.
        /// </summary>
        public bool ComputePackageHash { get; set; }
    }
}
