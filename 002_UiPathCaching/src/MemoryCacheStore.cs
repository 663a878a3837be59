/*
 * Keeps string items in process memory behind the same store contract as the Redis store; adding
 * goes through get-or-create, and a read returns null on a miss.
 */
using Microsoft.Extensions.Caching.Memory;

namespace UiPath.Caching;

public class MemoryCacheStore : ICacheStore
{
    private readonly IMemoryCache _cache;
    public MemoryCacheStore(IMemoryCache cache)
    {
        _cache = cache;
    }

    public async Task AddAsync(string key, string item, CacheExpirySettings CacheExpirySettings = null)
    {
        // The factory runs only when the key is absent, so adding an existing key keeps the old
        // item and its expiry.
        await _cache.GetOrCreateAsync<string>(key, cacheEntry =>
        {
            if (CacheExpirySettings != null)
            {
                // Both lifetimes are parsed as seconds; with the defaults "3600" and "600", an
                // entry lasts at most an hour and drops after ten idle minutes.
                cacheEntry.SetOptions(new MemoryCacheEntryOptions
                {
                    AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(int.Parse(CacheExpirySettings.AbsoluteExpireTime)),
                    SlidingExpiration = TimeSpan.FromSeconds(int.Parse(CacheExpirySettings.UnusedExpireTime))
                });
            }

            return Task.FromResult(item);
        });
    }

    public async Task<string> GetAsync( string key)
    {
        _cache.TryGetValue(key, out string item);

        return await Task.FromResult(item);
    }
}
