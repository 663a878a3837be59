/*
 * Hosted service that starts and stops the ledger subscriber forwarder together with the
 * application host. StartAsync only logs when MessageBusForwarderEnabled is false; otherwise it
 * starts the injected forwarder. StopAsync forwards the stop call whether or not the forwarder was
 * started.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Platform.Ledger.SubscriberForwarders;
using UiPath.ResourceCatalogService.Web.Api.Configuration;

/// <summary>
/// The service which handles gracefully the shutdown procedure for event forwarders.
/// The service is stopping all the subscriber instances.
/// </summary>
namespace UiPath.ResourceCatalogService.Web.Api.Ledger
{
    public class EventsForwarderService : IHostedService
    {
        private readonly ResourceCatalogServiceSettings _settings;
        private readonly ILedgerSubscriberForwarder _ledgerSubscriberForwarder;

        private readonly ILogger<EventsForwarderService> _logger;

        public EventsForwarderService(ResourceCatalogServiceSettings settings, ILedgerSubscriberForwarder ledgerSubscriberForwarder, ILogger<EventsForwarderService> logger)
        {
            _settings = settings;
            _ledgerSubscriberForwarder = ledgerSubscriberForwarder;
            _logger = logger;
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            _logger.LogTrace("Trying to start event forwarder hosted service");

            try
            {
                // The flag is checked at start time only, so a disabled forwarder is never started
                // by this service.
                if (!_settings.MessageBusForwarderEnabled)
                {
                    _logger.LogInformation("Message bus event forwarder is disabled");
                    return;
                }

                // We are starting the event forwarders
                await _ledgerSubscriberForwarder.StartAsync(cancellationToken);

                _logger.LogTrace("Started event forwarder hosted service");
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Unable to start the resource catalog forwarder worker");
                // Rethrown after logging so the failure reaches the caller of StartAsync instead
                // of leaving the service silently unstarted.
                throw;
            }
        }

        public async Task StopAsync(CancellationToken cancellationToken)
        {
            _logger.LogTrace("Stopping event forwarder hosted service");

            // Runs even when MessageBusForwarderEnabled is false, so the forwarder's StopAsync
            // must tolerate never having been started.
            await _ledgerSubscriberForwarder.StopAsync(cancellationToken);

            _logger.LogTrace("Stopped event forwarder hosted service");
        }
    }
}
