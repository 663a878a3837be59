namespace UiPath.ResourceBuilder.ExternalProviders;

/// <summary>
/// Interface defining methods for caching data.
/// </summary>
public interface ICacheProvider
{
    /// <summary>
    /// Gets data from the cache for the specified key.
    /// </summary>
    /// <param name="cacheKey">The key used to look up the cached data.</param>
    /// <returns>The cached data.</returns>
    Task<object> GetAsync(string cacheKey, CancellationToken token = default);

    /// <summary>
    /// Saves data to the cache with the specified key.
    /// </summary>
    /// <param name="cacheKey">The key to use for the cached data.</param>
    /// <param name="cacheValue">The data to cache.</param>
    Task SetAsync(string cacheKey, object cacheValue, CancellationToken token = default);
}
