using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.Webhook.Client;
using UiPath.WebhookService.ExecutionPipeline.Interfaces;

namespace UiPath.WebhookService.ExecutionPipeline
{
	public sealed class CachedEventSubscriber
	{
		public long Id { get; set; }
		public string Url { get; set; }
		public string Secret { get; set; }
		public bool AllowInsecureSsl { get; set; }
	}

	public class DefaultEventSubscribersStore : IEventSubscribersStore
	{
		private readonly IOrchestratorWebhookClientContract _subscriberProvider;
		private readonly IEventSubscribersCache _cache;
		private readonly ILogger<DefaultEventSubscribersStore> _log;

		public DefaultEventSubscribersStore(IOrchestratorWebhookClientContract subscriberProvider, IEventSubscribersCache cache, ILogger<DefaultEventSubscribersStore> log)
		{
			_subscriberProvider = subscriberProvider;
			_cache = cache;
			_log = log;
		}

		// In the context of Orchestrator, the eventTypes should be presumed to be properly checked, so we can use an in-memory positive cache
		// For extensibility scenarios where the parameters might be wrongly populated the requests would be blacklisted at the Orchestrator level and it is still inexpensive enough to check 60 seconds later
		public async Task<IEnumerable<IWebhookSubscriber>> GetSubscribersAsync(int tenantId, string eventType, long? eventSourceId, CancellationToken cancellationToken)
		{
			// The factory runs only on a cache miss; its cancellation token is the one from the
			// first caller.
			var cachedEntries = await _cache.GetAsync(tenantId, eventType, () => GetSubscribers(tenantId, eventType, eventSourceId, cancellationToken));

			// Materialized so callers can enumerate repeatedly without rebuilding subscribers.
			return cachedEntries
				.Select(x => new EventSubscriber(x.Id.ToString(), x.Url, x.AllowInsecureSsl, x.Secret))
				.ToList();
		}

		private async Task<CachedEventSubscriber[]> GetSubscribers(int tenantId, string eventType, long? eventSourceId, CancellationToken cancellationToken)
		{
			try
			{
				var result = await _subscriberProvider.GetSubscribersAsync(tenantId, cancellationToken);

				// Keeps enabled subscribers that either take every event or list this exact event
				// type; comparison is case-sensitive.
				return result
					.Where(x => x.Enabled)
					.Where(x => x.SubscribeToAllEvents || x.Events.Any(e => e.EventType == eventType))
					.Select(x => new CachedEventSubscriber
					{
						Id = x.Id.Value,
						Url = x.Url,
						AllowInsecureSsl = x.AllowInsecureSsl,
						Secret = x.Secret
					})
					.ToArray();
			}
			catch (OrchestratorClientException oex)
			{
				_log.LogCritical(oex, oex.Message);
				throw;
			}
		}
	}
}
