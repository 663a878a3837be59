/*
 * Implements the internal command cache on Redis. All of a tenant's entries are kept as fields of
 * one hash, whose key is UiCacheNames.HeartbeatCommands formatted with the tenant id, and each
 * field holds that robot's entry as JSON. Entries carry no Redis expiry of their own; the
 * per-entry expiration is checked by the caller.
 */
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using StackExchange.Redis;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.Communication;
using UiPath.Orchestrator.Core.Model.Heartbeat;
using System;

namespace UiPath.Orchestrator.Application.Caching
{
    public class HeartbeatCommandRedisCache : IHeartbeatInternalCommandCache
    {
        private static readonly TimeSpan KeysExpirationSpan = TimeSpan.FromDays(10);

        private readonly IRedisConnector _redisConnector;

        public HeartbeatCommandRedisCache(IRedisConnector redisConnector)
        {
            _redisConnector = redisConnector;
        }

        public Task ClearAsync(int tenantId)
        {
            return _redisConnector.Database.KeyDeleteAsync(GetKey(tenantId));
        }

        public async Task<InternalCachedRobotCommand> GetOrDefaultAsync(string robotKey, int tenantId)
        {
            RedisValue value = await _redisConnector.Database.HashGetAsync(GetKey(tenantId), robotKey);
            // A missing field yields null, which the caller treats as a miss.
            return value.HasValue ? JsonConvert.DeserializeObject<InternalCachedRobotCommand>(value) : null;
        }

        public Task RemoveAsync(string[] keys, int tenantId)
        {
            return _redisConnector.Database.HashDeleteAsync(GetKey(tenantId), keys.Select(x => (RedisValue)x).ToArray());
        }

        public Task RemoveAsync(string key, int tenantId)
        {
            return _redisConnector.Database.HashDeleteAsync(GetKey(tenantId), key);
        }

        public async Task SetAsync(string robotKey, int tenantId, InternalCachedRobotCommand data)
        {
            var cacheKey = GetKey(tenantId);

            await _redisConnector.Database.HashSetAsync(cacheKey, robotKey, JsonConvert.SerializeObject(data));

            // Every write pushes the whole hash's TTL back to 10 days, so a tenant's hash only
            // disappears after 10 days without writes. FireAndForget means the result is not
            // waited for and errors are not reported.
            await _redisConnector.Database.KeyExpireAsync(cacheKey, KeysExpirationSpan, CommandFlags.FireAndForget);
        }

        private static string GetKey(int tenantId)
        {
            return string.Format(CultureInfo.InvariantCulture, UiCacheNames.HeartbeatCommands, tenantId);
        }
    }
}
