/*
 * Delivers one event to many subscribers and returns a WebhookRequest record for each delivery.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using UiPath.WebhookService.Domain;

namespace UiPath.WebhookService.ExecutionPipeline.Interfaces
{
	public interface IWebhookRequestExecutor
	{
		Task<WebhookRequest[]> SendRequestsAsync(IEnumerable<IWebhookSubscriber> webhooks,
			IEvent payload,
			CancellationToken cancellationToken = default);
	}
}
