using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.SubscriberForwarders;
using UiPath.Platform.Ledger.SubscriberForwarders.Core;

namespace UiPath.ResourceCatalogService.MessageBus.Forwarder
{
    /// <summary>
    /// The SQL ledger subscriber whose batches go to the given message bus forwarder. The host stops it
    /// even when the forwarding is disabled and it was never started: that stop does nothing.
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

        private bool _started;

        public override async Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken)
        {
            var status = await base.StartAsync(cancellationToken);
            _started = true;
            return status;
        }

        public override Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken) =>
            _started ? base.StopAsync(cancellationToken) : Task.FromResult(LedgerTaskStatus.Success);
    }
}
