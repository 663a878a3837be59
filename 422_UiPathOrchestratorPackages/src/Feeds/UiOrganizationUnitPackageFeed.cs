using System;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Packages.Feeds
{
    /// <summary>
    /// The link of a folder to its package feed.
    /// </summary>
    public class UiOrganizationUnitPackageFeed : FullAuditedEntity<long>, IMayHaveTenant
    {
        public int? TenantId { get; set; }

        public long OrganizationUnitId { get; set; }

        public Guid PackageFeedId { get; set; }

        public FeedAccessType AccessType { get; set; }
    }
}
