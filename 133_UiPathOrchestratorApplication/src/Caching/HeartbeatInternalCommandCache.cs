/*
 * Implements the same internal command cache on ABP's ICacheManager, using one named typed cache
 * per tenant whose name is UiCacheNames.HeartbeatCommands formatted with the tenant id. Each
 * method resolves that cache and delegates to it, so ClearAsync empties only the given tenant's
 * entries. No lifetime is set here; any expiry beyond the caller's own check depends on how the
 * cache manager is configured.
 */
using System.Globalization;
using Abp.Dependency;
using System.Threading.Tasks;
using Abp.Runtime.Caching;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.Model.Heartbeat;

namespace UiPath.Orchestrator.Application.Caching
{
    public class HeartbeatInternalCommandCache : IHeartbeatInternalCommandCache
    {
        private readonly ICacheManager _cacheManager;
        public HeartbeatInternalCommandCache(ICacheManager cacheManager)
        {
            _cacheManager = cacheManager;
        }

        public Task ClearAsync(int tenantId)
        {
            return GetCache(tenantId).ClearAsync();
        }

        public Task<InternalCachedRobotCommand> GetOrDefaultAsync(string robotKey, int tenantId)
        {
            return GetCache(tenantId).GetOrDefaultAsync(robotKey);
        }

        public Task RemoveAsync(string[] keys, int tenantId)
        {
            return GetCache(tenantId).RemoveAsync(keys);
        }

        public Task RemoveAsync(string key, int tenantId)
        {
            return GetCache(tenantId).RemoveAsync(key);
        }

        public Task SetAsync(string robotKey, int tenantId, InternalCachedRobotCommand data)
        {
            return GetCache(tenantId).SetAsync(robotKey, data);
        }

        private ITypedCache<string, InternalCachedRobotCommand> GetCache(int tenantId)
        {
            return _cacheManager.GetCache<string, InternalCachedRobotCommand>(string.Format(CultureInfo.InvariantCulture, UiCacheNames.HeartbeatCommands, tenantId));
        }
    }
}
