using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Caching.StackExchangeRedis;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using StackExchange.Redis;
using UiPath.Caching;
using Xunit;

namespace Enterprise.Tests.P002
{
    public class CacheStoreTests
    {
        // The Redis server that .ci/run starts on this machine.
        private const string RedisAddress = "127.0.0.1:6379";

        [Fact]
        public async Task MemoryStore_KeepsTheFirstItemOfAKey()
        {
            var store = new MemoryCacheStore(new MemoryCache(new MemoryCacheOptions()));

            await store.AddAsync("k", "first", new CacheExpirySettings());
            await store.AddAsync("k", "second");

            Assert.Equal("first", await store.GetAsync("k"));
            Assert.Null(await store.GetAsync("missing"));
        }

        [Fact]
        public async Task MemoryStore_ExpiresAfterTheAbsoluteSeconds()
        {
            var store = new MemoryCacheStore(new MemoryCache(new MemoryCacheOptions()));

            await store.AddAsync("k", "v", new CacheExpirySettings { AbsoluteExpireTime = "1", UnusedExpireTime = "1" });
            await Task.Delay(1500);

            Assert.Null(await store.GetAsync("k"));
        }

        [Fact]
        public async Task RedisStore_StoresAndReadsThroughTheServer()
        {
            var settings = new RedisSettings { ConnectionString = RedisAddress };
            var cache = new RedisCache(Options.Create(new RedisCacheOptions { Configuration = settings.ConnectionString, InstanceName = "p002:" }));
            var store = new RedisCacheStore(cache, NullLogger<RedisCacheStore>.Instance, settings);
            var key = Guid.NewGuid().ToString();

            await store.AddAsync(key, "value", new CacheExpirySettings { AbsoluteExpireTime = "60", UnusedExpireTime = "30" });

            Assert.Equal("value", await store.GetAsync(key));
            Assert.Null(await store.GetAsync(key + "-missing"));
        }

        [Fact]
        public async Task RedisStore_RetriesConnectionErrorsThenGivesUp()
        {
            var cache = new FailingCache(new RedisConnectionException(ConnectionFailureType.UnableToConnect, "down"));
            var store = new RedisCacheStore(cache, NullLogger<RedisCacheStore>.Instance, new RedisSettings { RetryCount = 3, DelayInSecs = 0 });

            await store.AddAsync("k", "v");

            Assert.Equal(3, cache.Writes);
            Assert.Equal(string.Empty, await store.GetAsync("k"));
        }

        [Fact]
        public async Task RedisStore_DoesNotRetryOtherErrors()
        {
            var cache = new FailingCache(new InvalidOperationException());
            var store = new RedisCacheStore(cache, NullLogger<RedisCacheStore>.Instance, new RedisSettings { RetryCount = 3, DelayInSecs = 0 });

            await store.AddAsync("k", "v");

            Assert.Equal(1, cache.Writes);
        }

        [Fact]
        public async Task Records_RoundTripAsJsonAndMissingKeysReadAsDefault()
        {
            IDistributedCache cache = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));

            await cache.SetRecordAsync("r", new[] { 1, 2, 3 });

            Assert.Equal(new[] { 1, 2, 3 }, await cache.GetRecordAsync<int[]>("r"));
            Assert.Null(await cache.GetRecordAsync<int[]>("missing"));
        }

        private sealed class FailingCache : IDistributedCache
        {
            private readonly Exception _error;
            public int Writes;

            public FailingCache(Exception error) => _error = error;

            public byte[] Get(string key) => throw _error;
            public Task<byte[]> GetAsync(string key, System.Threading.CancellationToken token = default) => throw _error;
            public void Refresh(string key) => throw _error;
            public Task RefreshAsync(string key, System.Threading.CancellationToken token = default) => throw _error;
            public void Remove(string key) => throw _error;
            public Task RemoveAsync(string key, System.Threading.CancellationToken token = default) => throw _error;
            public void Set(string key, byte[] value, DistributedCacheEntryOptions options) => throw _error;

            public Task SetAsync(string key, byte[] value, DistributedCacheEntryOptions options, System.Threading.CancellationToken token = default)
            {
                Writes++;
                throw _error;
            }
        }
    }
}
