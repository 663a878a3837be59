/*
 * Stores and reads typed values in a distributed cache as JSON strings, so a reader must ask for a
 * type that the stored JSON can be read back into.
 */
using System.Text.Json;
using Microsoft.Extensions.Caching.Distributed;
namespace UiPath.Caching;

public static class DistributedCacheExtensions
{
    public async static Task SetRecordAsync<T>(this IDistributedCache cache,
            string key, T value,
            TimeSpan? absoluteExpireTime = null,
            TimeSpan? unusedExpireTime = null)
    {
        var options = new DistributedCacheEntryOptions();
        // With no absolute lifetime given, an entry expires 60 seconds after it is set; a null
        // sliding lifetime leaves sliding expiry off.
        options.AbsoluteExpirationRelativeToNow =
            absoluteExpireTime ?? TimeSpan.FromSeconds(60);
        options.SlidingExpiration = unusedExpireTime;

        var jsonData = JsonSerializer.Serialize(value);
        await cache.SetStringAsync(key, jsonData, options);
    }

    public async static Task<T> GetRecordAsync<T>(this IDistributedCache cache, string key)
    {
        var jsonData = await cache.GetStringAsync(key);
        // A missing key yields no JSON and reads as default.
        if (jsonData is null)
            return default;
        return JsonSerializer.Deserialize<T>(jsonData);
    }
}
