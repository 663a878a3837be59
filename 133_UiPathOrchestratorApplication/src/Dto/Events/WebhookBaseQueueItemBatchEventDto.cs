/*
 * Base for webhook events that cover a batch of queue items from one queue. The constructor walks
 * the items once: it takes the queue from the first item, wraps each item, and rejects a batch
 * that mixes queues. The queue's id is the event source, and the large-data flag is passed on to
 * every wrapped item.
 */
using System;
using System.Collections.Generic;
using Abp.Domain.Entities;
using UiPath.Orchestrator.Application.Dto.Events.Wrappers;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Application.Dto.Queues;
using UiPath.Orchestrator.DataContracts.Interfaces.Ledger;
using UiPath.Orchestrator.Webhooks.Dto;

namespace UiPath.Orchestrator.Application.Dto.Events
{
    public abstract class WebhookBaseQueueItemBatchEventDto : WebhookEventDto, ILedgerIgnoreLargeData
    {
        public WebhookBaseQueueItemBatchEventDto(IEnumerable<QueueItemDto> queueItems)
        {
            var itemsList = new List<QueueItemSimpleEventDto>();
            foreach (var queueItem in queueItems)
            {
                // The first item fixes the queue, and each later item must match it; for
                // definition ids 5, 5, 7 the third item throws and no event is built.
                if (Queue == null)
                {
                    Queue = new QueueDefinitionEventDto(queueItem.QueueDefinition);
                }
                else if (queueItem.QueueDefinitionId != Queue.Id)
                {
                    throw new ArgumentException(
                        $"All queue items must have the same queue: expected queue definition id {Queue.Id}, actual {queueItem.QueueDefinitionId} for {queueItem.Id}");
                }

                itemsList.Add(new QueueItemSimpleEventDto(queueItem));
            }

            // With no items, Queue stays null, QueueItems is empty and EventSourceId is null.
            QueueItems = itemsList;
        }

        public QueueDefinitionEventDto Queue { get; }

        public IEnumerable<QueueItemSimpleEventDto> QueueItems { get; }

        public override long? EventSourceId => Queue?.Id;

        public void IgnoreLargeData(bool ignoreLargeData)
        {
            foreach (var item in QueueItems)
            {
                item.IgnoreLargeData(ignoreLargeData);
            }
        }
    }
}
