using Abp.MultiTenancy;

namespace UiPath.Orchestrator.Core.Caching
{
    /// <summary>
    /// The server's cached tenant: the framework's item plus the tenant's key, by which stores
    /// outside the database (such as log stores) tell tenants apart.
    /// </summary>
    public class UiTenantCacheItem : TenantCacheItem
    {
        public string Key { get; set; }

        public string AccountId { get; set; }
    }
}
