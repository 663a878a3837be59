// Stand-in for the application framework's session and caching (not served for .NET Framework).
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Abp.Runtime.Session
{
    public interface IAbpSession
    {
        long? UserId { get; }
        int? TenantId { get; }
        long? ImpersonatorUserId { get; }
        int? ImpersonatorTenantId { get; }
    }

    public class NullAbpSession : IAbpSession
    {
        public static NullAbpSession Instance { get; } = new NullAbpSession();

        public long? UserId => null;
        public int? TenantId => null;
        public long? ImpersonatorUserId => null;
        public int? ImpersonatorTenantId => null;
    }
}

namespace Abp.Runtime.Caching
{
    public interface ICache
    {
        string Name { get; }
        object GetOrDefault(string key);
        void Set(string key, object value);
        void Remove(string key);
        void Clear();
    }

    public interface ITypedCache<TKey, TValue>
    {
        string Name { get; }
        ICache InternalCache { get; }
        TValue Get(TKey key, Func<TKey, TValue> factory);
        Task<TValue> GetAsync(TKey key, Func<TKey, Task<TValue>> factory);
        TValue GetOrDefault(TKey key);
        Task<TValue> GetOrDefaultAsync(TKey key);
        void Set(TKey key, TValue value);
        Task SetAsync(TKey key, TValue value);
        void Remove(TKey key);
        Task RemoveAsync(TKey key);
        void Clear();
        Task ClearAsync();
    }

    public interface ICacheManager
    {
        ICache GetCache(string name);
    }

    public static class CacheManagerExtensions
    {
        public static ITypedCache<TKey, TValue> GetCache<TKey, TValue>(this ICacheManager cacheManager, string name)
        {
            return new TypedCache<TKey, TValue>(cacheManager.GetCache(name));
        }

        public static TValue Get<TKey, TValue>(this ITypedCache<TKey, TValue> cache, TKey key, Func<TValue> factory)
        {
            return cache.Get(key, k => factory());
        }
    }

    /// <summary>
    /// Caches kept in memory for the process.
    /// </summary>
    public class InMemoryCacheManager : ICacheManager, Dependency.ISingletonDependency
    {
        private readonly ConcurrentDictionary<string, ICache> _caches = new ConcurrentDictionary<string, ICache>();

        public ICache GetCache(string name) => _caches.GetOrAdd(name, n => new InMemoryCache(n));

        private sealed class InMemoryCache : ICache
        {
            private readonly ConcurrentDictionary<string, object> _items = new ConcurrentDictionary<string, object>();

            public InMemoryCache(string name) { Name = name; }

            public string Name { get; }

            public object GetOrDefault(string key) => _items.TryGetValue(key, out var value) ? value : null;

            public void Set(string key, object value) => _items[key] = value;

            public void Remove(string key) => _items.TryRemove(key, out _);

            public void Clear() => _items.Clear();
        }
    }

    public class TypedCache<TKey, TValue> : ITypedCache<TKey, TValue>
    {
        public TypedCache(ICache internalCache) { InternalCache = internalCache; }

        public string Name => InternalCache.Name;

        public ICache InternalCache { get; }

        private static string Key(TKey key) => key?.ToString() ?? string.Empty;

        public TValue Get(TKey key, Func<TKey, TValue> factory)
        {
            var value = InternalCache.GetOrDefault(Key(key));
            if (value != null)
                return (TValue)value;
            var created = factory(key);
            InternalCache.Set(Key(key), created);
            return created;
        }

        public async Task<TValue> GetAsync(TKey key, Func<TKey, Task<TValue>> factory)
        {
            var value = InternalCache.GetOrDefault(Key(key));
            if (value != null)
                return (TValue)value;
            var created = await factory(key);
            InternalCache.Set(Key(key), created);
            return created;
        }

        public TValue GetOrDefault(TKey key)
        {
            var value = InternalCache.GetOrDefault(Key(key));
            return value == null ? default(TValue) : (TValue)value;
        }

        public Task<TValue> GetOrDefaultAsync(TKey key) => Task.FromResult(GetOrDefault(key));

        public void Set(TKey key, TValue value) => InternalCache.Set(Key(key), value);

        public Task SetAsync(TKey key, TValue value)
        {
            Set(key, value);
            return Task.FromResult(0);
        }

        public void Remove(TKey key) => InternalCache.Remove(Key(key));

        public Task RemoveAsync(TKey key)
        {
            Remove(key);
            return Task.FromResult(0);
        }

        public void Clear() => InternalCache.Clear();

        public Task ClearAsync()
        {
            Clear();
            return Task.FromResult(0);
        }
    }
}
