/*
 * Sends one payload to a set of webhooks and returns one WebhookRequest per request it made.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.Webhooks.Dto;

namespace UiPath.Orchestrator.Webhooks.Core
{
    public interface IWebhookRequestExecutor
    {
        Task<WebhookRequest[]> SendRequestsAsync(IEnumerable<IWebhook> webhooks, WebhookEventDto payload, CancellationToken cancellationToken = default);
    }
}
