using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Azure;
using Azure.Messaging.EventHubs;
using Azure.Messaging.EventHubs.Primitives;
using Azure.Messaging.EventHubs.Processor;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Messaging.Abstractions;
using UiPath.TestManagementHub.OrchestratorEventHubMessaging;
using UiPath.TestManagementHub.OrchestratorEventHubMessaging.Services;
using Xunit;

namespace Enterprise.Tests.P130;

public class EventHubListenerTests
{
    private const string HubConnection = "Endpoint=sb://127.0.0.1/;SharedAccessKeyName=listen;SharedAccessKey=a2V5;EntityPath=orchestrator";

    /// <summary>Checkpoint container whose creation is counted, or fails while <see cref="Fail"/> is set;
    /// the checkpoints that the processor writes to its blobs are recorded instead of sent.</summary>
    private sealed class CheckpointContainer : BlobContainerClient
    {
        public CheckpointContainer(string name) : base("UseDevelopmentStorage=true", name) { }
        public int Creations;
        public bool Fail;
        public readonly List<string> CheckpointedSequenceNumbers = new();

        public override Task<Response<BlobContainerInfo>> CreateIfNotExistsAsync(PublicAccessType publicAccessType = PublicAccessType.None, IDictionary<string, string> metadata = null, BlobContainerEncryptionScopeOptions encryptionScopeOptions = null, CancellationToken cancellationToken = default)
        {
            if (Fail) throw new RequestFailedException("storage unreachable");
            Creations++;
            return Task.FromResult<Response<BlobContainerInfo>>(null);
        }

        public override BlobClient GetBlobClient(string blobName) => new CheckpointBlob(this, blobName);

        private sealed class CheckpointBlob : BlobClient
        {
            private readonly CheckpointContainer _container;
            public CheckpointBlob(CheckpointContainer container, string name) : base("UseDevelopmentStorage=true", container.Name, name) => _container = container;

            public override Task<Response<BlobInfo>> SetMetadataAsync(IDictionary<string, string> metadata, BlobRequestConditions conditions = null, CancellationToken cancellationToken = default)
            {
                _container.CheckpointedSequenceNumbers.Add(metadata["sequencenumber"]);
                return Task.FromResult(Response.FromValue(BlobsModelFactory.BlobInfo(new ETag("1"), DateTimeOffset.UtcNow), null));
            }
        }
    }

    /// <summary>Processor that does not connect: a test hands it batches.</summary>
    private sealed class Processor : EventProcessorClient
    {
        public Processor(BlobContainerClient store, string group) : base(store, group, HubConnection) { }
        public int Starts, Stops;

        public override Task StartProcessingAsync(CancellationToken cancellationToken = default) { Starts++; return Task.CompletedTask; }
        public override Task StopProcessingAsync(CancellationToken cancellationToken = default) { Stops++; return Task.CompletedTask; }

        public Task Deliver(params EventData[] events) => OnProcessingEventBatchAsync(events, new Partition(), CancellationToken.None);
    }

    private sealed class Partition : EventProcessorPartition
    {
        public Partition() => PartitionId = "0";
    }

    private sealed class Factories : ICheckpointStoreFactory, IEventProcessorClientFactory
    {
        public CheckpointContainer Container;
        public Processor Processor;

        public BlobContainerClient Create(OrchestratorEventHubConfiguration config) => Container = new CheckpointContainer(config.CheckpointingStorageContainerName);

        public EventProcessorClient Create(string connectionString, string consumerGroup, BlobContainerClient checkpointStore, OrchestratorEventHubConfiguration config, IServiceScopeFactory serviceScopeFactory)
        {
            Assert.Same(Container, checkpointStore);
            return Processor = new Processor(checkpointStore, consumerGroup);
        }
    }

    private sealed class RecordingLog : ILogger, ILoggerProvider
    {
        public readonly List<(LogLevel Level, string Text)> Entries = new();
        public IDisposable BeginScope<TState>(TState state) => null;
        public bool IsEnabled(LogLevel logLevel) => true;
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            lock (Entries) Entries.Add((logLevel, formatter(state, exception)));
        }
        public ILogger CreateLogger(string categoryName) => this;
        public void Dispose() { }
    }

    private static (IListener Listener, Factories Factories, RecordingLog Log) CreateListener(OrchestratorEventHubConfiguration config, Func<EventWrapper, CancellationToken, Task> callback)
    {
        var factories = new Factories();
        var log = new RecordingLog();
        var services = new ServiceCollection()
            .AddSingleton<ICheckpointStoreFactory>(factories)
            .AddSingleton<IEventProcessorClientFactory>(factories)
            .BuildServiceProvider();
        var listenerFactory = new EventHubListenerFactory(
            services.GetRequiredService<IServiceScopeFactory>(),
            Options.Create(new OrchestratorConfiguration { OrchestratorEventHub = config }),
            LoggerFactory.Create(b => b.AddProvider(log).SetMinimumLevel(LogLevel.Trace)));
        return (listenerFactory.CreateListener("hub-connection", "tmh-consumers", callback), factories, log);
    }

    private static EventData Event(string body, long sequenceNumber) =>
        EventHubsModelFactory.EventData(new BinaryData(body), sequenceNumber: sequenceNumber, offset: sequenceNumber * 100L);

    [Fact]
    public async Task ListenerCreatesCheckpointContainerDecodesEnvelopesAndCheckpointsEveryEvent()
    {
        var received = new List<EventWrapper>();
        var (listener, factories, log) = CreateListener(new OrchestratorEventHubConfiguration { CheckpointingStorageContainerName = "tmh-checkpoints" },
            (envelope, _) =>
            {
                received.Add(envelope);
                if (envelope.EventName == "Job.Faulted") throw new InvalidOperationException("handler failed");
                return Task.CompletedTask;
            });

        await listener.StartConsumingAsync();
        Assert.Equal("tmh-consumers", factories.Processor.ConsumerGroup);
        Assert.Equal("tmh-checkpoints", factories.Container.Name);
        Assert.Equal((1, 1), (factories.Container.Creations, factories.Processor.Starts));

        var tenant = Guid.NewGuid();
        await factories.Processor.Deliver(
            Event($"{{\"EventId\":\"e1\",\"EventName\":\"Job.Completed\",\"TenantKey\":\"{tenant}\",\"EventContent\":null}}", 10),
            Event("{\"EventName\":\"Job.Faulted\"}", 11),
            Event("not json", 12));

        Assert.Equal(new[] { "Job.Completed", "Job.Faulted" }, received.Select(e => e.EventName));
        Assert.Equal(tenant, received[0].TenantKey);
        Assert.Null(received[0].EventContent);
        // A failing callback and an undecodable body are logged, and all three events are still checkpointed.
        Assert.Equal(new[] { "10", "11", "12" }, factories.Container.CheckpointedSequenceNumbers);
        Assert.Equal(2, log.Entries.Count(e => e.Level == LogLevel.Error && e.Text.StartsWith("Error Processing message")));

        await listener.StopConsumingAsync();
        Assert.Equal(1, factories.Processor.Stops);
    }

    [Fact]
    public async Task ErrorHandlerRestartsTheProcessorAndRetriesTotalOverIntervalPlusOneTimes()
    {
        var (listener, factories, log) = CreateListener(
            new OrchestratorEventHubConfiguration { RetryTotalTimeInSeconds = 1, RetryTimeIntervalInSeconds = 0.5 },
            (_, _) => Task.CompletedTask);
        var handler = (EventHubListener)listener;
        var error = new ProcessErrorEventArgs("0", "Receive", new EventHubsException(true, "orchestrator"), CancellationToken.None);
        await listener.StartConsumingAsync();

        await handler.ErrorHandler(error);
        Assert.Equal((1, 2), (factories.Processor.Stops, factories.Processor.Starts));
        Assert.Contains(log.Entries, e => e.Text == "Event hub message processing - Retry 1 of 3 successful");

        // A restart that cannot reach storage is tried 1 / 0.5 + 1 = 3 times, then the handler gives up.
        factories.Container.Fail = true;
        await handler.ErrorHandler(error);
        Assert.Equal(3, log.Entries.Count(e => e.Level == LogLevel.Error && e.Text.EndsWith("of 3 failed.")));
        Assert.Equal(2, factories.Processor.Starts);
    }

    [Fact]
    public void CheckpointStoreFactoryNamesTheConfiguredContainer()
    {
        var container = new CheckpointStoreFactory().Create(new OrchestratorEventHubConfiguration { StorageConnectionString = "UseDevelopmentStorage=true" });
        Assert.Equal("ehcheckpoints", container.Name);
        Assert.Equal("devstoreaccount1", container.AccountName);
    }
}
