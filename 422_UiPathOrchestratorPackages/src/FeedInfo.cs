using System;
using Abp.MultiTenancy;
using UiPath.Orchestrator.Packages.Feeds;

namespace UiPath.Orchestrator.Packages
{
    /// <summary>
    /// What a feed is: its id, its name and the tenant that owns it (null for a host feed).
    /// </summary>
    public class FeedInfo
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public TenantInfo Tenant { get; set; }

        public FeedType Purpose { get; set; }

        /// <summary>
        /// Set for the process folder feed of a user's personal workspace.
        /// </summary>
        public bool IsPersonalWorkspace { get; set; }
    }
}
