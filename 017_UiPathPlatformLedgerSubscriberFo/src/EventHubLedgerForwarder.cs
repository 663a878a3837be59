using System;
using Azure.Messaging.EventHubs.Producer;

namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.EventHub;

using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.SubscriberForwarders.Partitions;

/// <summary>
/// Sends ledger messages to Event Hubs grouped by partition key and returns only the ledger ids
/// that were delivered or deliberately skipped.
/// </summary>
public class EventHubLedgerForwarder : ILedgerForwarder
{
    private readonly ILogger? _logger;
    private readonly long _maximumSizeInBytes;
    private readonly bool _skipMessagesLargerThanBatchSize;
    private readonly string _componentId;
    private readonly IEventHubForwarderClient _forwarderClient;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventHubLedgerForwarder" /> class.
        /// </summary>
        /// <param name="componentId">The ledger subscriber id.</param>
        /// <param name="logger">the logger</param>
        /// <param name="maximumSizeInBytes">the maximum size in bytes for a batch to be sent</param>
        /// <param name="skipMessagesLargerThanBatchSize">flag if to skip event messages bigger than the batch. If false the event batch limit is [maximum batch size - event size]</param>
        /// <param name="eventHubForwarderClient">Event hub client</param>
        /// <param name="partitionKeyStrategy">Strategy for creating the partition keys</param>
        public EventHubLedgerForwarder(string componentId,
                                       ILogger? logger,
                                       long maximumSizeInBytes,
                                       bool skipMessagesLargerThanBatchSize,
                                       IEventHubForwarderClient eventHubForwarderClient,
                                       IPartitionKeyStrategy partitionKeyStrategy)
        {
            _logger = logger;
            _maximumSizeInBytes = maximumSizeInBytes;
            _skipMessagesLargerThanBatchSize = skipMessagesLargerThanBatchSize;
            _componentId = componentId;
            _forwarderClient = eventHubForwarderClient;
            this.PartitionKeyStrategy = partitionKeyStrategy;
        }

        /// <inheritdoc />
        public IPartitionKeyStrategy PartitionKeyStrategy { get; }

        /// <inheritdoc />
        public async Task<List<long>> SendMessagesAsync(IEnumerable<LedgerMessage> ledgerMessages, CancellationToken cancellationToken = default)
        {
            // Partitions are sent concurrently, so the id collection must be thread-safe; the
            // order of returned ids is not guaranteed.
            var sentLedgerIds = new ConcurrentBag<long>();
            
            await Task.WhenAll(this.PartitionKeyStrategy.BuildPartitions(ledgerMessages, _componentId)
                                   .Select(async partition =>
                                           {
                                               foreach (var sentIds in await this.SendPartitionAsync(partition.Key, partition, cancellationToken))
                                               {
                                                   sentLedgerIds.Add(sentIds);
                                               }
                                           }));

            return sentLedgerIds.ToList();
        }

        /// <inheritdoc />
        public Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(LedgerTaskStatus.Running);
        }

        /// <inheritdoc />
        public async Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken)
        {
            await _forwarderClient.DisposeAsync();
            // Returns Running even after disposing the client.
            return LedgerTaskStatus.Running;
        }
        
        /// <summary>
        /// Sends the group of ledger messages to the event hub.
        /// </summary>
        /// <param name="partitionKey">the partition key by which the messages are partitioned</param>
        /// <param name="ledgerMessages">the ledger messages</param>
        /// <param name="cancellationToken">the cancellation token.</param>
        private async Task<IEnumerable<long>> SendPartitionAsync(
            string partitionKey,
            IEnumerable<LedgerMessage> ledgerMessages,
            CancellationToken cancellationToken)
        {
            // All batches for one partition share the key, so Event Hubs keeps these messages
            // together and in order.
            var batchOptions = new CreateBatchOptions
                               {
                                   PartitionKey = partitionKey,
                                   MaximumSizeInBytes = _maximumSizeInBytes,
                               };

            // False makes send failures come back as false instead of exceptions, which lets the
            // loop stop the partition without failing other partitions.
            var eventsBatch = await _forwarderClient.CreateBatchAsync(batchOptions,false, cancellationToken);

            var sentLedgerIdsBuffer = new List<long>();
            var sentLedgerIds = new List<long>();
            var success = true;

            foreach (var message in ledgerMessages)
            {
                // A message that does not fit means the current batch is full: send it, start a
                // new batch and put the message into it.
                if (!TryAddMessage(eventsBatch, message, sentLedgerIdsBuffer, sentLedgerIds))
                {
                    success = await TrySendAndFlushIdsAsync(eventsBatch, sentLedgerIdsBuffer, sentLedgerIds, cancellationToken);
                    if (!success)
                    {
                        // Stop at the first failed send so no later message in this partition is
                        // reported as sent ahead of an undelivered earlier one.
                        break;
                    }

                    eventsBatch.Dispose();
                    eventsBatch = await _forwarderClient.CreateBatchAsync(batchOptions,  false, cancellationToken);
                    // The result is ignored; if even an empty batch cannot hold the message,
                    // TryAddMessage either records it as skipped or leaves the batch empty, and
                    // the next full batch or the final check then deals with it.
                    TryAddMessage(eventsBatch, message, sentLedgerIdsBuffer, sentLedgerIds);
                }
            }
            // An empty final batch is not sent; sending it would log a warning and report failure.
            if(success && eventsBatch.Count > 0)
            {
                await TrySendAndFlushIdsAsync(eventsBatch, sentLedgerIdsBuffer, sentLedgerIds, cancellationToken);
            }
            // Also disposes the batch left over after a failed send ends the loop.
            eventsBatch.Dispose();

            // Ids still in the buffer belong to an unsent batch and are deliberately left out, so
            // the subscriber will retry them.
            return sentLedgerIds;
        }

        private async Task<bool> TrySendAndFlushIdsAsync(IEventDataBatchSender batch,
                                                         ICollection<long> sentLedgerIdsBuffer,
                                                         List<long> sentLedgerIds,
                                                         CancellationToken cancellationToken)
        {
            // An empty batch here means one message alone exceeded the maximum size and skipping
            // is off; returning false stops the partition.
            if (batch.Count == 0)
            {
                _logger?.LogWarning("Batch count is 0. Check " + _componentId + ".EventHubLedgerForwarder.MaxBatchSizeInBytes.");
                return false;
            }
            
            var success = await batch.SendAsync(cancellationToken);

            if (success)
            {
                // Ids move from the buffer to the sent list only after a confirmed send.
                sentLedgerIds.AddRange(sentLedgerIdsBuffer);
                sentLedgerIdsBuffer.Clear();
                
                _logger?.LogDebug($"An EventDataBatch of count items:[{batch.Count}] for {_componentId} was successfully sent.");
            }

            return success;
        }

        private bool TryAddMessage(IEventDataBatchSender eventsBatch,
                                   LedgerMessage message,
                                   ICollection<long> sentLedgerIdsBuffer,
                                   ICollection<long> sentLedgerIds)
        {
            // Serialises the message again on every call, including the retry into a fresh batch.
            var eventData = message.ToEventData();

            if (eventsBatch.TryAdd(eventData))
            {
                sentLedgerIdsBuffer.Add(message.Entity.LedgerId);
                return true;
            }

            // With skipping off, an oversized message forces a send of the current batch and then
            // blocks the partition once it is retried into an empty batch.
            if (!_skipMessagesLargerThanBatchSize)
            {
                _logger?.LogWarning($"Ledger with entity {message.Entity.EntityId} does not fit into event batch. Event batch count {eventsBatch.Count}. Component {_componentId}.");
                return false;
            }
            
            // mark only if we didn't successfully send anything and we also skip a message that is too big to fit into our batch
            if (_skipMessagesLargerThanBatchSize && eventsBatch.Count == 0)
            {
                _logger?.LogWarning($"Ledger with entity {message.Entity.EntityId} skipped because it does not fit into event batch. Event batch count {eventsBatch.Count}. Component {_componentId}.");
                // Marked as sent without being delivered so the subscriber will not pick it up
                // again.
                sentLedgerIds.Add(message.Entity.LedgerId);
                return true;
            }

            // With skipping on and a non-empty batch, the message may fit into a fresh batch, so
            // the caller must send and retry.
            return false;
        }
}
