using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Azure.Messaging.EventHubs;
using Azure.Messaging.EventHubs.Primitives;
using Azure.Messaging.EventHubs.Processor;
using Azure.Storage.Blobs;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.Platform.Telemetry.Abstractions;
using UiPath.ResourceCatalogService.Application;
using UiPath.ResourceCatalogService.Core;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework;
using UiPath.ResourceCatalogService.Protocols.EventHub;
using Xunit;

namespace Enterprise.Tests.P378;

/// <summary>
/// The event hub protocol as the host registers it, with the catalog on SQLite in memory. No event
/// hub or blob storage is reachable here: the processor client is the real one with its connection
/// left unused, and the test hands it events as the library would after reading them.
/// </summary>
public sealed class EventHubProtocolTests : IDisposable
{
    private const string HubConnection = "Endpoint=sb://localhost/;SharedAccessKeyName=test;SharedAccessKey=a2V5;EntityPath=folders";
    private static readonly Guid Tenant = Guid.NewGuid();
    private readonly SqliteConnection _connection = new("DataSource=:memory:");

    public EventHubProtocolTests()
    {
        _connection.Open();
        using var db = NewContext();
        db.Database.EnsureCreated();
    }

    public void Dispose() => _connection.Dispose();

    private EntitiesDbContext NewContext() =>
        new(new DbContextOptionsBuilder<EntitiesDbContext>().UseSqlite(_connection).Options);

    private static IConfiguration Configuration() => new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
    {
        ["EventHubOptions:BlobStorageConnectionString"] = "UseDevelopmentStorage=true",
        ["EventHubOptions:BlobContainerName"] = "checkpoints",
        ["EventHubOptions:ConsumerGroup"] = "catalog",
        ["EventHubOptions:EventHubConnectionString"] = HubConnection,
        ["EventHubOptions:CheckpointInterval"] = "01:00:00",
    }).Build();

    private static EventData FolderEvent(string eventName, object folder) => new(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new EventWrapper
    {
        EventId = "1", EventName = eventName, TenantKey = Tenant, CreationTime = DateTime.UtcNow,
        EventContent = JsonSerializer.Serialize(folder, new JsonSerializerOptions(JsonSerializerDefaults.Web)),
    })));

    private sealed class TestClient : EventProcessorClient
    {
        public TestClient() : base(new BlobContainerClient("UseDevelopmentStorage=true", "checkpoints"), "catalog", HubConnection)
        {
        }

        public bool Started { get; private set; }

        public override Task StartProcessingAsync(CancellationToken cancellationToken = default)
        {
            Started = true;
            return Task.CompletedTask;
        }

        public override Task StopProcessingAsync(CancellationToken cancellationToken = default)
        {
            Started = false;
            return Task.CompletedTask;
        }

        public Task DeliverAsync(EventData eventData) =>
            OnProcessingEventBatchAsync(new[] { eventData }, new Partition(), CancellationToken.None);

        private sealed class Partition : EventProcessorPartition
        {
            public Partition() => PartitionId = "0";
        }
    }

    private sealed class TestClientFactory : IEventProcessorClientFactory
    {
        public TestClient Client { get; } = new();

        public EventProcessorClient Create() => Client;
    }

    [Fact]
    public async Task The_hosted_service_stores_folder_events_from_the_hub_into_the_catalog()
    {
        var services = new ServiceCollection().AddLogging();
        services.AddEventHubProtocol(Configuration());
        var factory = new TestClientFactory();
        services.AddSingleton<IEventProcessorClientFactory>(factory);
        services.AddSingleton<ITelemetryProvider, NullTelemetryProvider>();
        services.AddScoped(_ => NewContext());
        await using var provider = services.BuildServiceProvider();

        var hosted = Assert.Single(provider.GetServices<IHostedService>());
        await hosted.StartAsync(CancellationToken.None);
        Assert.True(factory.Client.Started);

        var key = Guid.NewGuid();
        await factory.Client.DeliverAsync(FolderEvent("folders.create", new { key, code = "A1", displayName = "Finance", accountKey = Guid.NewGuid() }));
        await factory.Client.DeliverAsync(FolderEvent("Folders.Update", new { key, code = "A1", displayName = "Accounting" }));
        await hosted.StopAsync(CancellationToken.None);
        Assert.False(factory.Client.Started);

        await using var db = NewContext();
        var folder = await db.Folders.SingleAsync();
        Assert.Equal((key, "Accounting", Tenant), (folder.Key, folder.DisplayName, folder.TenantKey));
    }

    [Fact]
    public async Task Unreadable_bodies_and_events_of_other_kinds_are_skipped()
    {
        var processor = new EventHubProcessor(NullLogger<EventHubProcessor>.Instance);
        var partition = EventHubsModelFactory.PartitionContext("localhost", "folders", "catalog", "0");
        ProcessEventArgs Args(EventData data) => new(partition, data, _ => Task.CompletedTask);

        await using var db = NewContext();
        await processor.ProcessAsync(Args(new EventData(Encoding.UTF8.GetBytes("not json"))), db);
        await processor.ProcessAsync(Args(FolderEvent("queues.create", new { key = Guid.NewGuid(), code = "A1" })), db);

        Assert.Empty(await db.Folders.ToListAsync());
    }

    [Fact]
    public void The_client_factory_builds_a_processor_client_from_the_bound_options()
    {
        var services = new ServiceCollection();
        services.AddEventHubProtocol(Configuration());
        using var provider = services.BuildServiceProvider();

        var client = provider.GetRequiredService<IEventProcessorClientFactory>().Create();

        Assert.Equal(("catalog", "folders", "localhost"), (client.ConsumerGroup, client.EventHubName, client.FullyQualifiedNamespace));
    }
}
