/*
 * Builds a TmhEventProcessorClient whose wait time, prefetch count and cached event count come
 * from the configuration, and passes the scope factory through for services needed per batch.
 */
using System;
using Azure.Messaging.EventHubs;
using Azure.Storage.Blobs;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.OrchestratorEventHubMessaging.Services
{
    public class TmhEventProcessorClientFactory : IEventProcessorClientFactory
    {
        public EventProcessorClient Create(string connectionString, string consumerGroup, BlobContainerClient checkpointStore, OrchestratorEventHubConfiguration config, IServiceScopeFactory serviceScopeFactory)
        {

            // MaximumWaitTime is read as seconds; once a wait time is set, the processor can call
            // the event handler with no event when nothing arrives within that span.
            var eventProcessorClientOptions = new EventProcessorClientOptions
            {
                MaximumWaitTime = TimeSpan.FromSeconds(config.MaximumWaitTime),
                PrefetchCount = config.PrefetchCount,
                CacheEventCount = config.CacheEventCount
            };


            return new TmhEventProcessorClient(serviceScopeFactory, checkpointStore, consumerGroup, connectionString, eventProcessorClientOptions);
        }
    }
}
