/*
 * Caches subscriber arrays per tenant and event type for 60 seconds in memory, runs the supplied
 * factory only on a miss, and lets callers evict entries for a set of event types.
 */
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.WebhookService.ExecutionPipeline.Interfaces;

namespace UiPath.WebhookService.ExecutionPipeline
{
	public sealed class EventSubscribersCache : IEventSubscribersCache
	{
		private readonly IMemoryCache _cache;

		private const string _keyPrefix = "WebhookEventSubscribers";
		private const int _expirationInSeconds = 60;

		public EventSubscribersCache(IMemoryCache cache)
		{
			_cache = cache;
		}

		public void Remove(int tenantId, IEnumerable<string> eventTypes)
		{
			foreach (var eventType in eventTypes)
			{
				// Keys are built the same way as in GetAsync, so removal targets exactly those
				// entries.
				_cache.Remove(GetKey(tenantId, eventType));
			}
		}

		public async Task<CachedEventSubscriber[]> GetAsync(int tenantId, string eventType, Func<Task<CachedEventSubscriber[]>> factory)
		{
			// On a miss the factory's result is stored; for tenant 5 and event type Foo the key is
			// WebhookEventSubscribers_5_Foo.
			return await _cache.GetOrCreateAsync(GetKey(tenantId, eventType), entry =>
			{
				entry.AbsoluteExpirationRelativeToNow = System.TimeSpan.FromSeconds(_expirationInSeconds);

				return factory();
			});
		}

		private string GetKey(int tenantId, string eventType) => $"{_keyPrefix}_{tenantId}_{eventType}";
	}
}
