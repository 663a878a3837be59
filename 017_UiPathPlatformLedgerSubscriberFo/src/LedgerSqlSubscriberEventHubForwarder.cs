/*
 * Builds an SQL subscriber forwarder whose Forwarder sends to Event Hubs, choosing the options and
 * the client by the configured component id.
 */
namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.EventHub;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.SubscriberForwarders.Core;
using UiPath.Platform.Ledger.SubscriberForwarders.Partitions;


public class LedgerSqlSubscriberEventHubForwarder : LedgerSqlSubscriberForwarderBase
{
    public LedgerSqlSubscriberEventHubForwarder(ILoggerFactory loggerFactory, ILedgerSqlManager ledgerSqlManager, IOptionsMonitor<EventHubOptions> eventHubOptions, IOptions<LedgerSubscriberSqlConfiguration> ledgerSubscriberConfiguration, ILedgerTopicFactory ledgerTopicFactory, IEventHubForwarderClientFactory eventHubForwarderClientFactory, IPartitionKeyStrategy partitionStrategy)
            : base(loggerFactory, ledgerSqlManager, ledgerSubscriberConfiguration, ledgerTopicFactory)
        {
            // The component id is the name used both for the named EventHubOptions and for the
            // factory's cached client, so both must be configured under that same name.
            var componentId = ledgerSubscriberConfiguration.Value.ComponentId;

            var forwarder = new EventHubLedgerForwarder(
                componentId,
                loggerFactory.CreateLogger<EventHubLedgerForwarder>(),
                eventHubOptions.Get(componentId).EventHubMaxBatchSizeInBytes,
                eventHubOptions.Get(componentId).SkipMessagesLargerThanBatchSize,
                eventHubForwarderClientFactory.Create(componentId),
                partitionStrategy
            );

            this.Forwarder = forwarder;
        }
}
