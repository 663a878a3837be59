using System.Collections.Generic;
using UiPath.Orchestrator.Application.Dto.Queues;
using UiPath.Orchestrator.Application.Webhooks;
using UiPath.Orchestrator.Webhooks.Configuration;

namespace UiPath.Orchestrator.Application.Dto.Events
{
    /// <summary>
    /// Items of one queue whose transactions were abandoned.
    /// </summary>
    [WebhookEvent(WebhookEvents.QueueItemTxAbandoned)]
    public class QueueItemsAbandonedEventDto : WebhookBaseQueueItemBatchEventDto
    {
        public QueueItemsAbandonedEventDto(IEnumerable<QueueItemDto> queueItems) : base(queueItems)
        {
        }
    }
}
