/*
 * Base for webhook events about one queue item. It wraps the item and, when present, its queue
 * definition, and uses the item's queue definition id as the event source.
 */
using Abp.Domain.Entities;
using UiPath.Orchestrator.Application.Dto.Events.Wrappers;
using UiPath.Orchestrator.Application.Dto.Queues;
using UiPath.Orchestrator.DataContracts.Interfaces.Ledger;
using UiPath.Orchestrator.Webhooks.Dto;

namespace UiPath.Orchestrator.Application.Dto.Events
{
    public abstract class WebhookBaseQueueItemEventDto : WebhookEventDto, ILedgerIgnoreLargeData
    {
        public WebhookBaseQueueItemEventDto(QueueItemDto queueItem)
        {
            QueueItem = new QueueItemSimpleEventDto(queueItem);
            if (queueItem.QueueDefinition != null)
            {
                Queue = new QueueDefinitionEventDto(queueItem.QueueDefinition);
            }
        }

        public QueueItemSimpleEventDto QueueItem { get; }

        public QueueDefinitionEventDto Queue { get; }

        /// <summary>
        /// Read from the item rather than from Queue, so the source id can be set even when no
        /// definition was loaded and Queue is null.
        /// </summary>
        public override long? EventSourceId => QueueItem?.QueueDefinitionId;

        public void IgnoreLargeData(bool ignoreLargeData)
        {
            QueueItem.IgnoreLargeData(ignoreLargeData);
        }
    }
}
