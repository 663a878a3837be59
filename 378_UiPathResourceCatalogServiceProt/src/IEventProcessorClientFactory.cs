/*
 * Lets callers obtain a new EventProcessorClient without building it themselves.
 */
using Azure.Messaging.EventHubs;

namespace UiPath.ResourceCatalogService.Protocols.EventHub;

public interface IEventProcessorClientFactory
{
    EventProcessorClient Create();
}
