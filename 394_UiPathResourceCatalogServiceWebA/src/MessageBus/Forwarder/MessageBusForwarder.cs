using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CloudNative.CloudEvents;
using Microsoft.Extensions.Logging;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.SubscriberForwarders;
using UiPath.Platform.Ledger.SubscriberForwarders.Partitions;

namespace UiPath.ResourceCatalogService.MessageBus.Forwarder
{
    /// <summary>
    /// Publishes ledger messages to a message bus topic as CloudEvents, the partitions side by side and
    /// the messages of a partition in order. A partition stops at its first failure, so that message and
    /// the ones after it are not returned as sent and are read again.
    /// </summary>
    public abstract class MessageBusForwarder : ILedgerForwarder
    {
        private readonly IMessageBusPublisher _publisher;
        private readonly string _topic;
        private readonly ILogger _logger;

        protected MessageBusForwarder(IMessageBusPublisherFactory messageBusPublisherFactory, string topic, string scope, string httpClientName, IPartitionKeyStrategy partitionKeyStrategy, ILoggerFactory loggerFactory)
        {
            _publisher = messageBusPublisherFactory.Create(topic, scope, httpClientName);
            _topic = topic;
            _logger = loggerFactory.CreateLogger(GetType());
            PartitionKeyStrategy = partitionKeyStrategy;
        }

        public IPartitionKeyStrategy PartitionKeyStrategy { get; }

        public Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken) => Task.FromResult(LedgerTaskStatus.Running);

        public Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken) => Task.FromResult(LedgerTaskStatus.Success);

        public async Task<List<long>> SendMessagesAsync(IEnumerable<LedgerMessage> ledgerMessages, CancellationToken cancellationToken = default)
        {
            var sentLedgerIds = new ConcurrentBag<long>();

            await Task.WhenAll(PartitionKeyStrategy.BuildPartitions(ledgerMessages, _topic).Select(async partition =>
            {
                foreach (var message in partition)
                {
                    try
                    {
                        await _publisher.PublishAsync(CreateCloudEvent(message), GetTenantInfo(message), cancellationToken);
                        sentLedgerIds.Add(message.Entity.LedgerId);
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "Ledger {LedgerId} could not be published to {Topic}", message.Entity.LedgerId, _topic);
                        break;
                    }
                }
            }));

            return sentLedgerIds.ToList();
        }

        protected abstract CloudEvent CreateCloudEvent(LedgerMessage ledgerMessage);

        protected abstract TenantInfo GetTenantInfo(LedgerMessage ledgerMessage);
    }
}
