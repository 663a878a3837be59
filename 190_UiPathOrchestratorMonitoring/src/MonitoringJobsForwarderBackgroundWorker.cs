/*
 * Runs a ledger subscriber forwarder as a hosted service, passing the host's start and stop calls
 * and their cancellation tokens straight through to it, and logging any start failure before
 * rethrowing it.
 */
using Castle.Core.Logging;
using Microsoft.Extensions.Hosting;
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Platform.Ledger.SubscriberForwarders;

namespace UiPath.Orchestrator.Monitoring;

public class MonitoringJobsForwarderBackgroundWorker : IHostedService
{
    private readonly ILedgerSubscriberForwarder _ledgerSubscriberForwarder;
    private readonly ILogger _logger;

    public MonitoringJobsForwarderBackgroundWorker(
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
        catch (Exception e)
        {
            _logger.Error("Unable to start the monitoring jobs forwarder worker.", e);
            // Rethrowing hands the failure on to the caller after logging, rather than swallowing
            // it.
            throw;
        }
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // Unlike start, stop failures are not logged here and reach the caller directly.
        await _ledgerSubscriberForwarder.StopAsync(cancellationToken);
    }
}
