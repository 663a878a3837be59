using Microsoft.Extensions.Caching.Memory;

namespace UiPath.TestManagementHub.ProjectMigration;

public static class MemoryCacheHelper
{
    /// <summary>
    /// Absolute expiry: the entry is removed after the given seconds however often it is read,
    /// default 60.
    /// </summary>
    public static void SetKeyInCache<T>(this IMemoryCache memoryCache, string key, T objValue, int expirationInSeconds = 60)
    {
        memoryCache.Set<T>(key, objValue, new MemoryCacheEntryOptions().SetAbsoluteExpiration(TimeSpan.FromSeconds(expirationInSeconds)));
    }

    public static T? GetKeyFromCache<T>(this IMemoryCache memoryCache, string key)
    {
        // A missing or expired key, or a stored value of another type, yields default(T) instead
        // of throwing.
        memoryCache.TryGetValue(key, out T? objValue);
        return objValue;
    }

    /// <summary>
    /// The keys of type T that the cache holds now (none for a cache that can't list its keys).
    /// </summary>
    public static IEnumerable<T> GetKeys<T>(this IMemoryCache memoryCache)
    {
        return (memoryCache as MemoryCache)?.Keys.OfType<T>().ToList() ?? new List<T>();
    }

    public static void RemoveKeyFromCache(this IMemoryCache memoryCache, string key)
    {
        memoryCache.Remove(key);
    }

    /// <summary>
    /// Prefixing with the type name keeps equal ids of different types apart, e.g. ProjectDto and
    /// "42" give "ProjectDto_42".
    /// </summary>
    public static string GetKeyName<T>(string objId)
    {
        return typeof(T).Name + "_" + objId;
    }
}
