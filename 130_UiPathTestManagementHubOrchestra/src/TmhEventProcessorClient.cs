/*
 * Extends the Event Hubs processor so that each batch of events is handled inside its own DI scope
 * and inside a new telemetry operation named after the consumer group. Within that operation, a
 * tenant execution sync context is set on the operation context while the base batch processing
 * runs, and that base processing passes the events to the registered handlers. The scope, and the
 * services resolved from it, last until the whole batch is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Azure.Messaging.EventHubs;
using Azure.Messaging.EventHubs.Primitives;
using Azure.Storage.Blobs;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.Telemetry.Abstractions;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.Interfaces;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;
using UiPath.TestManagementHub.Orchestrator.Extensions;
using UiPath.TestManagementHub.Orchestrator.Services.Impl;

namespace UiPath.TestManagementHub.OrchestratorEventHubMessaging
{
    public class TmhEventProcessorClient : EventProcessorClient
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly string _consumerGroup;

        public TmhEventProcessorClient(IServiceScopeFactory serviceScopeFactory, BlobContainerClient checkpointStore, string consumerGroup, string connectionString, EventProcessorClientOptions clientOptions)
            : base(checkpointStore, consumerGroup, connectionString, null, clientOptions)
        {
            _serviceScopeFactory = serviceScopeFactory;
            _consumerGroup = consumerGroup;
        }

        protected override async Task OnProcessingEventBatchAsync(IEnumerable<EventData> events, EventProcessorPartition partition, CancellationToken cancellationToken)
        {
            // An empty batch returns before any scope or telemetry operation is created, and the
            // base method is not called for it.
            if (!events.Any()) return;

            using var scope = _serviceScopeFactory.CreateScope();

            var contextAccessor = scope.ServiceProvider.GetRequiredService<IOperationContextAccessor>();
            var telemetry = scope.ServiceProvider.GetRequiredService<ITmhTelemetry>();

            if (telemetry.CurrentContext is IAppInsightsContext appInsightsContext)
            {
                // The type is set on the current context before the new operation starts.
                appInsightsContext.Type = "EventHubBatchProcessing";
            }

            await telemetry.TrackOperationAsync(new OperationOptions
            {
                TelemetryScope = TelemetryOperationScope.New,
                OperationName = "Process.EventHubBatch ConsumerGroup: " + _consumerGroup,
            }, async () =>
            {
                using (contextAccessor.SetScoped(ctx => ctx.WithTenantExecutionSyncContext(
                                                                                            new TenantOrchestratorExecutionSyncContext()
                                                                                            )))
                {
                    await base.OnProcessingEventBatchAsync(events, partition, cancellationToken);
                }
            });
        }
    }
}
