/*
 * Subscriber cache keyed by tenant and event type. GetAsync takes a factory delegate that supplies
 * the array, and Remove evicts several event types at once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.WebhookService.ExecutionPipeline.Interfaces
{
	public interface IEventSubscribersCache
	{
		void Remove(int tenantId, IEnumerable<string> eventTypes);

		Task<CachedEventSubscriber[]> GetAsync(int tenantId, string eventType, Func<Task<CachedEventSubscriber[]>> factory);
	}
}
