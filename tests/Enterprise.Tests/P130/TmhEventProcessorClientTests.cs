using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Azure.Messaging.EventHubs;
using Azure.Messaging.EventHubs.Primitives;
using Azure.Storage.Blobs;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.Telemetry.Abstractions;
using UiPath.TestManagementHub.Orchestrator.Extensions;
using UiPath.TestManagementHub.Orchestrator.Services.Impl;
using UiPath.TestManagementHub.OrchestratorEventHubMessaging;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;
using Xunit;

namespace Enterprise.Tests.P130;

public class TmhEventProcessorClientTests
{
    private const string HubConnection = "Endpoint=sb://127.0.0.1/;SharedAccessKeyName=listen;SharedAccessKey=a2V5;EntityPath=orchestrator";

    private sealed class Telemetry : ITmhTelemetry
    {
        public List<OperationOptions> Operations { get; } = new();
        public ITelemetryContext CurrentContext => null;
        public void TrackEvent(string eventName) { }
        public void TrackException(Exception exception) { }
        public void TrackMetric(string name, double value) { }
        public void TrackOperation(OperationOptions operationOptions, Action operation) => operation();

        public Task TrackOperationAsync(OperationOptions operationOptions, Func<Task> operation)
        {
            Operations.Add(operationOptions);
            return operation();
        }

        public Task<TResult> TrackOperationAsync<TResult>(OperationOptions operationOptions, Func<Task<TResult>> operation) => operation();
    }

    /// <summary>The program's processor, handed its batches by the test instead of the hub.</summary>
    private sealed class Processor(IServiceScopeFactory scopes) : TmhEventProcessorClient(scopes, new BlobContainerClient(new Uri("http://127.0.0.1/checkpoints")), "tmh-consumers", HubConnection, new EventProcessorClientOptions())
    {
        public Task Deliver(params EventData[] events) => OnProcessingEventBatchAsync(events, new Partition(), CancellationToken.None);
    }

    private sealed class Partition : EventProcessorPartition
    {
        public Partition() => PartitionId = "0";
    }

    private static EventData Event(long sequenceNumber) =>
        EventHubsModelFactory.EventData(new BinaryData("{}"), sequenceNumber: sequenceNumber, offset: sequenceNumber * 100L);

    [Fact]
    public async Task Each_batch_runs_in_one_telemetry_operation_with_a_fresh_tenant_sync_context_that_ends_with_it()
    {
        var accessor = new OperationContextAccessor();
        var telemetry = new Telemetry();
        var provider = new ServiceCollection().AddSingleton<IOperationContextAccessor>(accessor).AddSingleton<ITmhTelemetry>(telemetry).BuildServiceProvider();
        var processor = new Processor(provider.GetRequiredService<IServiceScopeFactory>());
        var seen = new List<TenantOrchestratorExecutionSyncContext>();
        processor.ProcessEventAsync += _ =>
        {
            seen.Add(accessor.OperationContext.GetTenantExecutionSyncContext());
            return Task.CompletedTask;
        };
        processor.ProcessErrorAsync += _ => Task.CompletedTask;

        await processor.Deliver(Event(1), Event(2));
        await processor.Deliver(Event(3));
        await processor.Deliver();

        Assert.Equal(3, seen.Count);
        Assert.NotNull(seen[0]);
        Assert.Same(seen[0], seen[1]);
        Assert.NotSame(seen[1], seen[2]);
        Assert.Null(accessor.OperationContext.GetTenantExecutionSyncContext());
        Assert.Equal(2, telemetry.Operations.Count);
        Assert.Equal("Process.EventHubBatch ConsumerGroup: tmh-consumers", telemetry.Operations[0].OperationName);
    }
}
