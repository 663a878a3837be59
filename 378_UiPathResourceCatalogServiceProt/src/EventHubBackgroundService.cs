/*
 * Runs an Event Hubs processor client as a hosted service. Each received event goes to the
 * injected event processor inside its own DI scope and is then recorded as the latest for its
 * partition in a shared dictionary. A separate timer-driven loop, started after processing begins,
 * writes a checkpoint for each recorded partition and clears the dictionary. Stopping disposes the
 * timer, which ends that loop, then stops the client and detaches the handlers.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Azure.Messaging.EventHubs.Processor;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.ResourceCatalogService.Application;
using UiPath.ResourceCatalogService.Core;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework;
using UiPath.Platform.Telemetry.Abstractions;
using UiPath.Platform.Telemetry.Abstractions.Extensions;

namespace UiPath.ResourceCatalogService.Protocols.EventHub;

public class EventHubBackgroundService : IHostedService
{
    private readonly ITelemetryProvider _telemetryProvider;
    /// <summary>
    /// Created on first use, which is in StartAsync, so the factory and its connection settings are
    /// not touched while the service is constructed.
    /// </summary>
    private readonly Lazy<Azure.Messaging.EventHubs.EventProcessorClient> _lazyEventProcessorClient;
    private readonly ILogger<EventHubBackgroundService> _logger;
    private readonly PeriodicTimer _updateCheckpointTimer;
    private readonly IEventProcessor<ProcessEventArgs> _eventProcessor;
    private readonly IServiceProvider _services;

    private Azure.Messaging.EventHubs.EventProcessorClient EventProcessorClient => _lazyEventProcessorClient.Value;

    /// <summary>
    /// Holds only the most recent processed event per partition id, so 100 events on one partition
    /// between ticks cost one checkpoint write, at the last event's position.
    /// </summary>
    private readonly ConcurrentDictionary<string, ProcessEventArgs> _lastProccesedArgs = new();

    public EventHubBackgroundService(
        ITelemetryProvider telemetryProvider,
        IOptions<EventHubOptions> eventHubOptions,
        ILogger<EventHubBackgroundService> logger,
        IServiceProvider services,
        IEventProcessor<ProcessEventArgs> eventProcessor,
        IEventProcessorClientFactory clientFactory)
    {
        _telemetryProvider = telemetryProvider;
        _lazyEventProcessorClient = new Lazy<Azure.Messaging.EventHubs.EventProcessorClient>(() => clientFactory.Create());
        _logger = logger;
        _updateCheckpointTimer = new PeriodicTimer(eventHubOptions.Value.CheckpointInterval);
        _services = services;
        _eventProcessor = eventProcessor;
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        // As each event is read, if the associated function was successfully invoked we will update the stored checkpoint for that partition
        EventProcessorClient.ProcessErrorAsync += ProcessErrorHandler;
        EventProcessorClient.ProcessEventAsync += ProcessEventHandler;

        // Start the processing
        await EventProcessorClient.StartProcessingAsync(cancellationToken);

        // fire and forget
        UpdateCheckpointAsync();
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // Disposing the timer makes the pending WaitForNextTickAsync return false, which ends the
        // checkpoint loop.
        _updateCheckpointTimer?.Dispose();

        // Stop the processing
        await EventProcessorClient.StopProcessingAsync(cancellationToken);

        // Handlers are detached only after processing has stopped, because the client rejects
        // handler changes while running.
        EventProcessorClient.ProcessEventAsync -= ProcessEventHandler;
        EventProcessorClient.ProcessErrorAsync -= ProcessErrorHandler;
    }

    private Task ProcessErrorHandler(ProcessErrorEventArgs eventArgs)
    {
        // Handle partition processing error
        _logger.LogError(
            "Partition '{}': an unhandled exception was encountered. This was not expected to happen. Error details: {}",
            eventArgs.PartitionId,
            eventArgs.Exception.Message);

        // The error is only logged, and the client carries on.
        return Task.CompletedTask;
    }

    private async Task ProcessEventHandler(ProcessEventArgs eventArgs)
    {
        await _telemetryProvider.TrackOperationAsync(new OperationOptions
        {
            OperationName = "EventHub EventHandler",
            TelemetryScope = TelemetryOperationScope.None,
        },
            async () =>
            {
                // Calls without an event do nothing and record no checkpoint position.
                if (eventArgs.HasEvent)
                {
                    // this is null before processor is started (known limitation when debugging)
                    if (eventArgs.Partition != null)
                    {
                        // A fresh scope per event gives each event its own EntitiesDbContext,
                        // disposed with the scope when the handler ends.
                        using var scope = _services.CreateScope();

                        var entitiesDbContext = scope.ServiceProvider.GetRequiredService<EntitiesDbContext>();
                        await _eventProcessor.ProcessAsync(eventArgs, entitiesDbContext);

                        // Recorded only after ProcessAsync returns, so an event whose processing
                        // throws never becomes the checkpoint position.
                        _lastProccesedArgs[eventArgs.Partition.PartitionId] = eventArgs;
                    }
                }
            });
    }

    private async Task UpdateCheckpointAsync()
    {
        while (await _updateCheckpointTimer.WaitForNextTickAsync())
        {
            await _telemetryProvider.TrackOperationAsync(async () =>
            {
                try
                {
                    foreach (var args in _lastProccesedArgs.Values)
                    {
                        // Each stored args object writes its own partition's checkpoint, using the
                        // cancellation token that came with that event.
                        await args.UpdateCheckpointAsync(args.CancellationToken);
                    }

                    // Cleared only after every write succeeded, so partitions with no new events
                    // are not checkpointed again on the next tick.
                    _lastProccesedArgs.Clear();
                }
                catch (Exception ex)
                {
                    // Any failure is caught and logged. If it happens partway through, the
                    // entries remain and are retried on the next tick.
                    _logger.LogError(ex, "Error {}: Unable to write checkpoint", ex.Message);
                }
            }, TelemetryOperationScope.None);
        }
    }
}
