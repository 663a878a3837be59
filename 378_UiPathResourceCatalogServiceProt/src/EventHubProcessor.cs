/*
 * Turns a received Event Hubs event into an EventWrapper by JSON-deserializing its body, then
 * passes it with the given EntitiesDbContext to the inherited ProcessInternalAsync.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Azure.Messaging.EventHubs.Processor;
using Microsoft.Extensions.Logging;
using UiPath.ResourceCatalogService.Application;
using UiPath.ResourceCatalogService.Core;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework;

namespace UiPath.ResourceCatalogService.Protocols.EventHub;

public sealed class EventHubProcessor : EventProcessorBase, IEventProcessor<ProcessEventArgs>
{
    private readonly ILogger<EventHubProcessor> _logger;

    public EventHubProcessor(ILogger<EventHubProcessor> logger) : base(logger)
    {
        _logger = logger;
    }

    public Task ProcessAsync(ProcessEventArgs eventData, EntitiesDbContext entitiesDbContext)
    {
        EventWrapper eventWrapper;
        try
        {
            eventWrapper = eventData.Data.EventBody.ToObjectFromJson<EventWrapper>()!;
        }
        catch (Exception ex)
        {
            // A body that fails to deserialize is logged and skipped; because the task completes
            // normally, the background service still records the event and checkpoints past it.
            _logger.LogError(ex, "Unable to deserialize event. Skipping event correlation id {}", eventData.Data.CorrelationId);
            return Task.CompletedTask;
        }

        return ProcessInternalAsync(eventWrapper, entitiesDbContext);
    }
}
