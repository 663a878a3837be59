/*
 * Runs a ledger subscriber forwarder as a hosted service, starting and stopping it along with the
 * host. A failure to start is logged and rethrown. A failure to stop reaches the caller without
 * being logged here.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Castle.Core.Logging;
using Microsoft.Extensions.Hosting;
using UiPath.Platform.Ledger.SubscriberForwarders;

namespace UiPath.Orchestrator.Tasks.DataAccess;

public class ActionForwarderBackgroudWorker : IHostedService
{
    private readonly ILedgerSubscriberForwarder _ledgerSubscriberForwarder;
    private readonly ILogger _logger;

    public ActionForwarderBackgroudWorker(ILedgerSubscriberForwarder ledgerSubscriberForwarder, ILogger logger)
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
            _logger.Error("Unable to start the action forwarder worker.", ex);
            // A bare throw keeps the original stack trace and lets the host's startup fail rather
            // than run without the forwarder.
            throw;
        }
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // The host's cancellation token is passed straight through, so the host's shutdown timeout
        // also limits how long the forwarder takes to stop.
        await _ledgerSubscriberForwarder.StopAsync(cancellationToken);
    }
}
