using Abp;
using Abp.Dependency;
using Abp.MultiTenancy;
using Abp.Threading;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Core.Services.MultiTenancy;

namespace UiPath.Orchestrator.Core.Caching
{
    /// <summary>
    /// The tenants as the server's cache items (with their keys), read through the tenant manager;
    /// also the framework's tenant store over them.
    /// </summary>
    public class UiTenantCache : ITenantCache, ITenantStore, ITransientDependency
    {
        private readonly ITenantManager _tenantManager;

        public UiTenantCache(ITenantManager tenantManager)
        {
            _tenantManager = tenantManager;
        }

        public TenantCacheItem Get(int tenantId) => GetOrNull(tenantId) ?? throw new AbpException("There is no tenant with given id: " + tenantId);

        public TenantCacheItem GetOrNull(int tenantId) => ToCacheItem(AsyncHelper.RunSync(() => _tenantManager.GetByIdAsync(tenantId)));

        public TenantCacheItem GetOrNull(string tenancyName) => ToCacheItem(AsyncHelper.RunSync(() => _tenantManager.FindByTenantNameAsync(tenancyName)));

        public TenantInfo Find(int tenantId) => ToTenantInfo(GetOrNull(tenantId));

        public TenantInfo Find(string tenancyName) => ToTenantInfo(GetOrNull(tenancyName));

        private static TenantInfo ToTenantInfo(TenantCacheItem tenant) => tenant == null ? null : new TenantInfo(tenant.Id, tenant.TenancyName);

        private static UiTenantCacheItem ToCacheItem(UiTenant tenant) => tenant == null ? null : new UiTenantCacheItem
        {
            Id = tenant.Id,
            TenancyName = tenant.TenancyName,
            IsActive = tenant.IsActive,
            Key = tenant.Key,
        };
    }
}
