/*
 * Settings bound from the EventHubOptions configuration section: blob storage and Event Hubs
 * connection details for building the processor client, plus the checkpoint timer period, five
 * seconds unless configured.
 */
using System;
using Azure.Messaging.EventHubs;

namespace UiPath.ResourceCatalogService.Protocols.EventHub;

public class EventHubOptions
{
    public string BlobStorageConnectionString { get; set; }

    public string BlobContainerName { get; set; }

    public string ConsumerGroup { get; set; }

    public string EventHubConnectionString { get; set; }

    public TimeSpan CheckpointInterval { get; set; } = TimeSpan.FromSeconds(5);

    public int Processors { get; internal set; } = 1;

    // Options for internal use to manipulate EventProcessorClient creation.
    public EventProcessorClientOptions ClientOptions { get; set; }
}
