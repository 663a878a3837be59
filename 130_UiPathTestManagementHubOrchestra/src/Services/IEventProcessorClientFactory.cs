/*
 * Contract for building the EventProcessorClient for a connection string and consumer group, with
 * checkpoints written to the given blob container.
 */
using Azure.Messaging.EventHubs;
using Azure.Storage.Blobs;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.OrchestratorEventHubMessaging.Services
{
    public interface IEventProcessorClientFactory
    {
        EventProcessorClient Create(string connectionString, string consumerGroup, BlobContainerClient checkpointStore, OrchestratorEventHubConfiguration config, IServiceScopeFactory serviceScopeFactory);
    }
}
