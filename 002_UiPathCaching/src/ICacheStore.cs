/*
 * Defines a string store with optional expiry, and names its two backends.
 */
namespace UiPath.Caching;

public interface ICacheStore
{
    Task AddAsync(string key, string item, CacheExpirySettings CacheExpirySettings = null);

    Task<string> GetAsync(string key);
}

public enum CacheType
{
    InMemory = 0,
    Redis = 1
}
