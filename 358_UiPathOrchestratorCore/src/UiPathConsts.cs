namespace UiPath.Orchestrator.Core
{
    /// <summary>
    /// Names shared across the core.
    /// </summary>
    public static class UiPathConsts
    {
        /// <summary>
        /// Cache of the domains the directory offers, keyed by the environment's domain.
        /// </summary>
        public const string ActiveDirectoryDomainsCacheName = "ActiveDirectoryDomains";

        /// <summary>
        /// Cache of users' directory security groups, keyed by user and domain.
        /// </summary>
        public const string ActiveDirectoryAuthorizationGroupsCacheName = "ActiveDirectoryAuthorizationGroups";

        /// <summary>
        /// Cache of the robot state last sent in a webhook, keyed by session id.
        /// </summary>
        public const string WebhookSessionLastSeenStatusCache = "WebhookSessionLastSeenStatus";
    }
}
