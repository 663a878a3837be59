/*
 * Builds the Event Hubs processor client from the options: a blob container client as the
 * checkpoint store, plus consumer group, hub connection string and client options.
 */
using Azure.Messaging.EventHubs;
using Azure.Messaging.EventHubs.Processor;
using Azure.Storage.Blobs;
using Microsoft.Extensions.Options;

namespace UiPath.ResourceCatalogService.Protocols.EventHub;

public class EventProcessorClientFactory : IEventProcessorClientFactory
{
    private readonly EventHubOptions _eventHubOptions;

    public EventProcessorClientFactory(IOptions<EventHubOptions> options)
    {
        // Options are read once here, and every client this factory creates uses that snapshot.
        _eventHubOptions = options.Value;
    }

    public EventProcessorClient Create()
    {
        var storageClient = new BlobContainerClient(_eventHubOptions.BlobStorageConnectionString, _eventHubOptions.BlobContainerName);

        var eventProcessorClient = new EventProcessorClient(
            storageClient,
            _eventHubOptions.ConsumerGroup,
            _eventHubOptions.EventHubConnectionString,
            _eventHubOptions.ClientOptions);

        return eventProcessorClient;
    }
}
