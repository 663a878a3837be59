/*
 * Writes and reads strings in a distributed cache, retrying a write after Redis timeout or
 * connection errors with a fixed pause between tries. Neither method lets an exception escape: a
 * failed write is only logged, and a failed read is logged and returns an empty string.
 */
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Logging;
using UiPath.SharedKernel.Extensions.ExceptionExtensions;


namespace UiPath.Caching;

public class RedisCacheStore : ICacheStore
{
    private readonly IDistributedCache _cache;
    private readonly ILogger<RedisCacheStore> _logger;
    private readonly TimeSpan _delay;
    private readonly RedisSettings _settings;

    public RedisCacheStore(IDistributedCache cache,
        ILogger<RedisCacheStore> logger,
        RedisSettings settings)
    {
        _cache = cache;
        _logger = logger;
        _settings = settings;
        // The pause between write attempts is fixed once, from the settings, at construction.
        _delay = TimeSpan.FromSeconds(_settings.DelayInSecs);
    }

    public async Task AddAsync(string key, string item, CacheExpirySettings CacheExpirySettings = null)
    {
        try
        {
            // Counts the attempt in progress; with RetryCount 3 and a 2-second delay, timeouts on
            // attempts one and two each wait two seconds, and a third failure raises this to 4 and
            // rethrows.
            int currentRetry = 1;

            while (true)
            {
                try
                {
                    // The expiry strings are parsed inside the retried block, so a non-numeric
                    // value fails the first attempt and, not being a Redis error, is rethrown at
                    // once.
                    if (CacheExpirySettings != null)
                    {
                        var options = new DistributedCacheEntryOptions()
                        {
                            AbsoluteExpirationRelativeToNow = TimeSpan.FromSeconds(int.Parse(CacheExpirySettings.AbsoluteExpireTime)),
                            SlidingExpiration = TimeSpan.FromSeconds(int.Parse(CacheExpirySettings.UnusedExpireTime))
                        };
                        await _cache.SetStringAsync(key, item, options);
                        break;
                    }

                    // Without expiry settings the entry is written with no expiry options.
                    await _cache.SetStringAsync(key, item);
                    break;
                }
                catch (Exception ex)
                {
                    currentRetry++;
                    // Only Redis timeouts and connection failures are retried; any other
                    // exception, or running out of attempts, leaves the loop.
                    if (currentRetry > _settings.RetryCount || (ex is not StackExchange.Redis.RedisTimeoutException && ex is not StackExchange.Redis.RedisConnectionException))
                    {
                        throw;
                    }

                    _logger.LogTrace("Operation Exception.Retry Attempt:{currentRetry}", currentRetry);
                }

                // Reached only after a retryable error, since every success breaks out before it.
                await Task.Delay(_delay);
            }
        }
        catch (Exception exception)
        {
            // Swallows the final error, so a caller sees AddAsync complete even when nothing was
            // stored.
            _logger.LogError(exception, exception.ToExceptionDetailString());
        }
    }

    public async Task<string> GetAsync(string key)
    {
        // A failed read returns this empty string, unlike a missing key, which yields null.
        string item = string.Empty;
        try
        {
            item = await _cache.GetStringAsync(key);
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, exception.ToExceptionDetailString());
        }
        return item;
    }
}
