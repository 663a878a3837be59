using System;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Packages.Feeds
{
    /// <summary>
    /// A package feed of the host or of a tenant: internal (served from storage) or an external
    /// URL, with how it is authenticated to.
    /// </summary>
    public class UiPackageFeed : FullAuditedEntity<Guid>, IMayHaveTenant
    {
        public int? TenantId { get; set; }

        public string Name { get; set; }

        public string NormalizedName { get; set; }

        public FeedType Purpose { get; set; }

        public bool IsExternal { get; set; }

        public string ExternalUrl { get; set; }

        public FeedAuthenticationType AuthenticationType { get; set; }

        public bool IsPublic { get; set; }

        public string ApiKey { get; set; }

        public string BasicUserName { get; set; }

        /// <summary>
        /// Kept protected; read through the data protection service.
        /// </summary>
        public string BasicPassword { get; set; }

        public bool AllowPackageOverwrites { get; set; }

        public bool AllowPackageDeletion { get; set; }

        /// <summary>
        /// The name as lookups compare it (upper case, culture-invariant).
        /// </summary>
        public static string NormalizeFeedName(string name) => name?.ToUpperInvariant();
    }
}
