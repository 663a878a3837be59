/*
 * Runs a ledger subscriber forwarder as a hosted service, passing the host's start and stop calls
 * straight to it. A failure during start is logged and then rethrown, so the host still sees the
 * error.
 */
using Castle.Core.Logging;
using Microsoft.Extensions.Hosting;
using UiPath.Platform.Ledger.SubscriberForwarders;

namespace UiPath.Orchestrator.ResourceCatalog
{
    public class ResourceCatalogForwarderBackgroundWorker : IHostedService
    {
        private readonly ILedgerSubscriberForwarder _ledgerSubscriberForwarder;
        private readonly ILogger _logger;

        public ResourceCatalogForwarderBackgroundWorker(ILedgerSubscriberForwarder ledgerSubscriberForwarder, ILogger logger)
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
            catch(Exception ex)
            {
                _logger.Error("Unable to start the resource catalog forwarder worker.", ex);
                // Rethrowing lets host startup fail instead of running on without a forwarder.
                throw;
            }
        }

        public async Task StopAsync(CancellationToken cancellationToken)
        {
            await _ledgerSubscriberForwarder.StopAsync(cancellationToken);
        }
    }
}
