// Stand-in for the ABP module-zero common library (not served here), written from its callers:
// the tenant cache contract; the host program registers the cache itself.
namespace Abp.MultiTenancy
{
    /// <summary>
    /// Cached tenants by id.
    /// </summary>
    public interface ITenantCache
    {
        /// <summary>
        /// The tenant with the id.
        /// </summary>
        TenantCacheItem Get(int tenantId);
    }

    /// <summary>
    /// A cached tenant.
    /// </summary>
    public class TenantCacheItem
    {
        public int Id { get; set; }

        public string TenancyName { get; set; }
    }
}
