using Abp.MultiTenancy;
using Abp.Runtime.Session;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Web;

namespace UiPath.Orchestrator.Application.MultiTenancy
{
    /// <summary>
    /// Provide the parent tenant cache key if this service is called in the context of a tenant.
    /// Otherwise provide current tenant ID through HTTP headers.
    /// </summary>
    public class TenantPartitionService : IPartitionService
    {
        private readonly IAbpSession _session;
        private readonly ITenantCache _tenantCache;
        private readonly IHttpHeadersProvider _headersProvider;

        public TenantPartitionService(IAbpSession session, ITenantCache tenantCache, IHttpHeadersProvider headersProvider)
        {
            _session = session;
            _tenantCache = tenantCache;
            _headersProvider = headersProvider;
        }

        /// <summary>
        /// Inside a tenant session the key is that tenant's cache key, which is null if the tenant
        /// is not cached. Without a tenant, the TenantID request header is used instead.
        /// </summary>
        public string GetMasterPartitionKey()
        {
            if (_session.TenantId != null)
            {
                var tenantCacheItem = _tenantCache.GetOrNull(_session.GetTenantId()) as UiTenantCacheItem;

                return tenantCacheItem?.Key;
            }

            return _headersProvider.GetValue("TenantID");
        }
    }
}
