using System.Threading.Tasks;
using Abp.MultiTenancy;
using Abp.Runtime.Session;

namespace UiPath.Orchestrator.Core.Caching
{
    public static class TenantCacheExtensions
    {
        /// <summary>
        /// The cached tenant of the session (which must have one), with its key and account.
        /// </summary>
        public static async Task<UiTenantCacheItem> GetTenantAsync(this ITenantCache tenantCache, IAbpSession session)
            => (UiTenantCacheItem)await tenantCache.GetAsync(session.GetTenantId());
    }
}
