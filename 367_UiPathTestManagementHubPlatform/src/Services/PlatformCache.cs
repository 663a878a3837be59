/*
 * Keeps tokens and other values in a private in-memory cache whose expirations follow an injected
 * clock. On a miss it fetches under a lock taken by the cache key and checks the cache again after
 * locking. Tokens live until five minutes before their stated expiry; other values live one hour
 * or the number of hours the caller gives. Fetch failures are logged and yield the type's default,
 * and null or empty results are not cached, so the next call fetches again.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Internal;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.Platform.Abstractions.Services;

namespace UiPath.TestManagementHub.Platform.Services;

public class PlatformCache : IPlatformCache
{
    private readonly MemoryCache _cache;
    private readonly ILogger<PlatformCache> _logger;
    public static readonly TimeSpan TokenExpirationBuffer = TimeSpan.FromMinutes(5);
    private static readonly TimeSpan DefaultEntryExpiration = TimeSpan.FromHours(1);

    public PlatformCache(
        ISystemClock systemClock,
        ILogger<PlatformCache> logger)
    {
        // Expirations are judged by the injected clock rather than the machine time read directly.
        _cache = new MemoryCache(new MemoryCacheOptions { Clock = systemClock });
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <summary>
    /// Gets the token from cache if is not expired or null otherwise.
    /// </summary>
    public async ValueTask<string> GetTokenForServiceAsync(
        string serviceName,
        Func<Task<(string token, DateTime expires)>> fetchTokenInfo)
    {
        string tokenCacheKey = TokenCacheKey(serviceName);

        return await TryGetWithSemaphore(tokenCacheKey, async () =>
        {
            (string accessToken, DateTime expiresAt) = await fetchTokenInfo();

            if (!string.IsNullOrEmpty(accessToken))
            {
                // The absolute expiry is moved earlier by the buffer, so a token that expires in
                // 60 minutes is dropped after 55 and callers never receive one about to lapse.
                _cache.Set(tokenCacheKey, accessToken, expiresAt.Subtract(TokenExpirationBuffer));
                return accessToken;
            }

            return null;
        });
    }

    /// <summary>
    /// Get a value from cache or null.
    /// </summary>
    public async ValueTask<TValue> GetValueAsync<TValue>(string key, Func<Task<TValue>> fetch, int cacheExpiryInHours = 0)
    {
        return await TryGetWithSemaphore(key, async () =>
        {
            TValue value = await fetch();
            if (value is not null)
            {
                // Zero selects the one-hour default; a value of 2 keeps the entry for two hours.
                _cache.Set(key, value, cacheExpiryInHours == 0
                    ? DefaultEntryExpiration
                    : TimeSpan.FromHours(cacheExpiryInHours));
            }

            return value;
        });
    }

    private async ValueTask<TValue> TryGetWithSemaphore<TValue>(string key, Func<Task<TValue>> fetch)
    {
        // The fast path answers hits without taking any lock.
        if (_cache.TryGetValue(key, out TValue value))
        {
            // Key found in cache, so return it.
            return value;
        }

        var result = default(TValue);
        try
        {
            var semaphore = new ScopedSemaphoreSlim();

            // Take a lock with our global lock object as a key
            using var _ = await semaphore.LockAsync(key);

            // Check again if a request before actually fetched the item for updating the cache
            if (_cache.TryGetValue(key, out TValue cachedValue))
            {
                return cachedValue;
            }

            // The cache expired also
            result = await fetch();
        }
        catch (HttpClientApiException apiException)
        {
            // Any exception from fetch, including one from setting the entry, is logged, and
            // result keeps its default, so callers cannot tell a failure from an absent value.
            _logger.LogError(apiException, $"Error fetching value for key ${key} with http status code {apiException.StatusCode}");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error fetching value for key $" + key);
        }

        // This is reached only after a fetch or a failure; both cache-hit paths return earlier.
        return result;
    }

    private static string TokenCacheKey(string serviceName)
    {
        // The prefix keeps token entries apart from GetValueAsync keys unless a caller passes an
        // identical prefixed key.
        return "Token_" + serviceName;
    }
}
