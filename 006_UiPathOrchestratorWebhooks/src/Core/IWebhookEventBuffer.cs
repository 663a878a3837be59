/*
 * Contract for a bounded event queue: Append reports acceptance, Take removes one event, and
 * counters expose capacity, size and drops.
 */
using System.Threading;
using UiPath.Orchestrator.Webhooks.Dto;

namespace UiPath.Orchestrator.Webhooks.Core
{
    public interface IWebhookEventBuffer
    {
        int MaxBufferSize { get; }

        int Count { get; }

        long DroppedEventsCount { get; }

        bool Append(WebhookEventDto eventData, CancellationToken cancellationToken = default);

        WebhookEventDto Take(CancellationToken cancellationToken = default);
    }
}
