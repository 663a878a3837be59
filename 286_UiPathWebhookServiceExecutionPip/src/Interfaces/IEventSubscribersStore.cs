/*
 * Looks up a tenant's webhook subscribers for an event type, with an optional event source id and
 * cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.WebhookService.ExecutionPipeline.Interfaces
{
	public interface IEventSubscribersStore
	{
		Task<IEnumerable<IWebhookSubscriber>> GetSubscribersAsync(int tenantId,
			string eventType,
			long? eventSourceId,
			CancellationToken cancellationToken);
	}
}
