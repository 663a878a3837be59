/*
 * Ties a ledger subscriber forwarder to the .NET host lifecycle, starting and stopping it when the
 * host does, and logs any startup failure before rethrowing it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Castle.Core.Logging;
using Microsoft.Extensions.Hosting;
using UiPath.Platform.Ledger.SubscriberForwarders;

namespace UiPath.Orchestrator.Authorization.DataSyncing.BackgroundWorker
{
    public class AuthorizationDataSyncingBackgroundWorker : IHostedService
    {
        private readonly ILedgerSubscriberForwarder _ledgerSubscriberForwarder;
        private readonly ILogger _logger;

        public AuthorizationDataSyncingBackgroundWorker(
            ILedgerSubscriberForwarder ledgerSubscriberForwarder,
            ILogger logger)
        {
            _ledgerSubscriberForwarder = ledgerSubscriberForwarder;
            _logger = logger;
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            try
            {
                await _ledgerSubscriberForwarder.StartAsync(cancellationToken);
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to start the authorization syncing forwarder worker.", ex);
                // Rethrowing after logging lets the exception reach the host, so a forwarder that
                // fails to start is not hidden.
                throw;
            }
        }

        public async Task StopAsync(CancellationToken cancellationToken)
        {
            // Unlike start, failures here are neither caught nor logged here and go straight to
            // the caller.
            await _ledgerSubscriberForwarder.StopAsync(cancellationToken);
        }
    }
}
