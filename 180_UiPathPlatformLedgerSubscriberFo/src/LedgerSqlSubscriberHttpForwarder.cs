/*
 * Builds the SQL subscriber that forwards over HTTP. The base class takes the logging, SQL
 * manager, configuration and topic dependencies. This constructor only supplies the Forwarder it
 * uses.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.SubscriberForwarders.Core;
using UiPath.Platform.Ledger.SubscriberForwarders.Partitions;

namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.Http
{
    public class LedgerSqlSubscriberHttpForwarder : LedgerSqlSubscriberForwarderBase
    {
        public LedgerSqlSubscriberHttpForwarder(
            ILoggerFactory loggerFactory,
            ILedgerSqlManager ledgerSqlManager,
            IOptionsMonitor<LedgerHttpOptions> ledgerHttpOptions,
            IOptions<LedgerSubscriberSqlConfiguration> ledgerSubscriberConfiguration,
            ILedgerTopicFactory ledgerTopicFactory,
            IHttpClientFactory httpClientFactory,
            IPartitionKeyStrategy partitionStrategy) :
            base(loggerFactory, ledgerSqlManager, ledgerSubscriberConfiguration, ledgerTopicFactory)
        {
            var ledgerConfig = ledgerSubscriberConfiguration.Value;

            var componentId = ledgerConfig.ComponentId;
            // ComponentId selects a named LedgerHttpOptions instance, so each component can have
            // its own client, endpoint and limits. The values are read once here and kept by the
            // forwarder.
            var httpOptions = ledgerHttpOptions.Get(componentId);
            
            // The forwarder logs under its own category and uses the injected partition strategy.
            Forwarder = new HttpLedgerForwarder(componentId, httpOptions, httpClientFactory,
                loggerFactory.CreateLogger<HttpLedgerForwarder>(), partitionStrategy);
        }
    }
}
