// Stand-in for the module-zero library of the application framework (not served here): the tenant
// cache contract; the host's module registers its implementation.
namespace Abp.MultiTenancy
{
    public interface ITenantCache
    {
        /// <summary>
        /// The cached tenant with this id.
        /// </summary>
        TenantCacheItem Get(int tenantId);

        /// <summary>
        /// The cached tenant with this id, or null when there is none.
        /// </summary>
        TenantCacheItem GetOrNull(int tenantId);

        /// <summary>
        /// The cached tenant with this name, or null when there is none.
        /// </summary>
        TenantCacheItem GetOrNull(string tenancyName);

        TenantCacheItem Get(string tenancyName) => GetOrNull(tenancyName) ?? throw new AbpException("There is no tenant with given tenancy name: " + tenancyName);

        System.Threading.Tasks.Task<TenantCacheItem> GetAsync(int tenantId) => System.Threading.Tasks.Task.FromResult(Get(tenantId));
    }
}
