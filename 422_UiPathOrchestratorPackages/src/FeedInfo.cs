using System;
using Abp.MultiTenancy;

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
    }
}
