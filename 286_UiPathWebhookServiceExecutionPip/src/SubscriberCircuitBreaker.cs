/*
 * Keeps a per-subscriber open state in an in-memory cache. Open records the current UTC time under
 * a key derived from the subscriber's Url, with an expiration of the configured number of seconds.
 * IsOpen reports true while that entry exists. Both methods do nothing when the configured window
 * is outside 1 to 3600 seconds.
 */
using System;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.WebhookService.ExecutionPipeline.Interfaces;

namespace UiPath.WebhookService.ExecutionPipeline;

public class SubscriberCircuitBreaker : ISubscriberCircuitBreaker
{
    /// <summary>
    /// Upper bound of the open window: one hour.
    /// </summary>
    private const int MaxOpenTimeSeconds = 3600;

    private readonly WebhookServiceConfig _config;
    private readonly IMemoryCache _cache;
    private readonly ILogger<SubscriberCircuitBreaker> _logger;

    public SubscriberCircuitBreaker(IMemoryCache cache, IOptions<WebhookServiceConfig> settings, ILogger<SubscriberCircuitBreaker> logger)
    {
        _config = settings.Value;
        _cache = cache;
        _logger = logger;

        // Checked here only for logging. Open and IsOpen re-check the same rule on every call.
        if (!IsCBExpirationTimeValid)
        {
            _logger.LogWarning("Invalid value for CB open window {_openTimeInSeconds}, negative or larger than maximum of {MaxOpenTimeSeconds} seconds", _config.SubscriberCircuitBreakerExpirationSeconds, MaxOpenTimeSeconds);
        }

        if(_config.SubscriberCircuitBreakerExpirationSeconds == 0)
        {
            _logger.LogWarning("Subscriber circuit breaking is disabled");
        }
        else
        {
            _logger.LogInformation("Subscriber circuit breaking is disabled with an open window of {_openTimeInSeconds} seconds", _config.SubscriberCircuitBreakerExpirationSeconds);
        }
    }

    public bool IsOpen(IWebhookSubscriber subscriber)
    {
        // With an out-of-range window, every subscriber is reported closed.
        if (!IsCBExpirationTimeValid)
        {
            return false;
        }

        // Only the entry's presence matters. The stored timestamp is used only in the trace
        // message.
        if (_cache.TryGetValue(GetKey(subscriber), out DateTime result))
        {
            _logger.LogTrace("Subscriber {Url} found in CB Open state since {result}", subscriber.Url, result);
            return true;
        }

        _logger.LogTrace("Subscriber {Url} found in CB Closed state", subscriber.Url);
        return false;
    }

    public void Open(IWebhookSubscriber subscriber)
    {
        if (!IsCBExpirationTimeValid)
        {
            return;
        }

        var now = DateTime.UtcNow;
        _logger.LogWarning("Set CB Open state for subscriber {Url} at {value}", subscriber.Url, now);

        // Expiration is relative to now. Calling Open again replaces the entry and restarts the
        // window. With 300 seconds, the subscriber stays open until 300 s after the latest Open.
        _cache.Set(GetKey(subscriber), now, TimeSpan.FromSeconds(_config.SubscriberCircuitBreakerExpirationSeconds));
    }

    private static int GetKey(IWebhookSubscriber subscriber)
    {
        // Subscribers whose Url strings produce the same int hash share one cache entry.
        return subscriber.Url.GetHashCode();
    }

    private bool IsCBExpirationTimeValid
    {
        // Valid range is 1 to 3600 inclusive. Zero or a negative value disables the breaker.
        get => _config.SubscriberCircuitBreakerExpirationSeconds <= MaxOpenTimeSeconds && _config.SubscriberCircuitBreakerExpirationSeconds > 0;
    }
}
