/*
 * Wraps a distributed cache with a read-through lookup, a removal and a long-lived store. All
 * three address entries under keys prefixed by UpdateKeyName, so they see the same entries. Values
 * are turned into bytes and back by serialization extension methods, and entries written by
 * GetAsync take their expiry options from the injected provider.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Logging;
using UiPath.IdentityServer.Application.ExtensionMethods;
using UiPath.IdentityServer.Application.Services.Interfaces;

namespace UiPath.IdentityServer.Application.Services
{
    /// <inheritdoc />
    public class CustomDistributedCache : ICustomDistributedCache
    {
        private readonly ICacheOptionProvider _cacheOptionProvider;
        private readonly IDistributedCache _distributedCache;
        private readonly ILogger<CustomDistributedCache> _logger;

        public CustomDistributedCache(IDistributedCache distributedCache, ICacheOptionProvider cacheOptionProvider,
            ILogger<CustomDistributedCache> logger)
        {
            _distributedCache = distributedCache;
            _cacheOptionProvider = cacheOptionProvider;
            _logger = logger;
        }

        public async Task<T> GetAsync<T>(string key, Func<Task<T>> factory, CancellationToken token = default)
            where T : class
        {
            key = UpdateKeyName(key);
            var cachedData = await _distributedCache.GetAsync(key, token);

            // A null or zero-length byte array counts as a miss and falls through to the factory.
            if (cachedData is not null && cachedData.Length > 0)
            {
                _logger.LogDebug("Found cache for type {type}, with length {length}", typeof(T).ToString(), cachedData.Length);
                return cachedData.Deserialize<T>();
            }

            var entity = await factory();

            // A null result from the factory is not cached, so the factory runs again on every
            // later call for that key.
            if (entity is not null)
            {
                await _distributedCache.SetAsync(key, entity.SerializeToByteArray(), _cacheOptionProvider.GetCacheOptions(), token);
            }
            return entity;
        }

        public Task RemoveAsync(string key, CancellationToken token = default)
        {
            key = UpdateKeyName(key);
            return _distributedCache.RemoveAsync(key, token);
        }

        /// <summary>
        /// Overwrites any entry at the key and uses its own options instead of the provider's
        /// options used by GetAsync; with a sliding expiration, each access pushes the expiry back
        /// again.
        /// </summary>
        public async Task SetPermanentAsync<T>(string key, T entity, CancellationToken token = default)
        {
            key = UpdateKeyName(key);

            // Sliding expiration of a value for 1000 days - almost permanent
            DistributedCacheEntryOptions options = new DistributedCacheEntryOptions() { SlidingExpiration = System.TimeSpan.FromDays(1000) };
            await _distributedCache.SetAsync(key, entity.SerializeToByteArray(), options, token);
        }

        /// <summary>
        /// For example, key "client1" becomes "Identity_client1"; every public method applies this
        /// before touching the cache.
        /// </summary>
        private static string UpdateKeyName(string key)
        {
            return "Identity_" + key;
        }
    }
}
