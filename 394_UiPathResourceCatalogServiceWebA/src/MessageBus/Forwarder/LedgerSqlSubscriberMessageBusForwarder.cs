using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.SubscriberForwarders;
using UiPath.Platform.Ledger.SubscriberForwarders.Core;

namespace UiPath.ResourceCatalogService.MessageBus.Forwarder
{
    /// <summary>
    /// The SQL ledger subscriber whose batches go to the given message bus forwarder.
    /// </summary>
    public class LedgerSqlSubscriberMessageBusForwarder : LedgerSqlSubscriberForwarderBase
    {
        public LedgerSqlSubscriberMessageBusForwarder(
            ILedgerForwarder ledgerForwarder,
            ILedgerSqlManager ledgerSqlManager,
            ILedgerTopicFactory ledgerTopicFactory,
            ILoggerFactory loggerFactory,
            IOptions<LedgerSubscriberSqlConfiguration> ledgerSubscriberConfiguration)
            : base(loggerFactory, ledgerSqlManager, ledgerSubscriberConfiguration, ledgerTopicFactory)
        {
            Forwarder = ledgerForwarder;
        }
    }
}
