/*
 * Connects the SQL subscriber forwarder base to RabbitMQ. The configured component id names both
 * the publisher fetched from the factory and the options set read for channel limits, and the
 * resulting RabbitMQForwarder is stored as Forwarder.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.SubscriberForwarders.Core;
using UiPath.Platform.Ledger.SubscriberForwarders.Partitions;

namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.RabbitMQ;

public class LedgerSqlSubscriberRabbitMQForwarder : LedgerSqlSubscriberForwarderBase
{
    public LedgerSqlSubscriberRabbitMQForwarder(ILoggerFactory loggerFactory,
                                                ILedgerSqlManager ledgerSqlManager,
                                                IOptions<LedgerSubscriberSqlConfiguration> ledgerSubscriberConfiguration,
                                                ILedgerTopicFactory ledgerTopicFactory,
                                                IPartitionKeyStrategy partitionStrategy,
                                                IRabbitMQPublisherFactory rabbitMQPublisherFactory,
                                                IOptionsMonitor<RabbitMQOptions> rabbitMQOptions) : base(loggerFactory, ledgerSqlManager, ledgerSubscriberConfiguration, ledgerTopicFactory)
    {
        var componentId = ledgerSubscriberConfiguration.Value.ComponentId;
        // The factory caches publishers by name, so every forwarder built with the same component
        // id shares one publisher and its connection.
        var rabbitMQPublisher = rabbitMQPublisherFactory.Create(componentId);
        Forwarder = new RabbitMQForwarder(componentId, rabbitMQPublisher, partitionStrategy, rabbitMQOptions);
    }

}
