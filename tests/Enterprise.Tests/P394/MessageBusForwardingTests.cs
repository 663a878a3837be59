using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CloudNative.CloudEvents;
using Enterprise.Tests.P017;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.Model;
using UiPath.Platform.Ledger.SubscriberForwarders;
using UiPath.ResourceCatalogService.Core.Ledger;
using UiPath.ResourceCatalogService.MessageBus.Forwarder;
using UiPath.ResourceCatalogService.Web.Api;
using UiPath.ResourceCatalogService.Web.Api.Extensions;
using UiPath.ResourceCatalogService.Web.Api.Ledger;
using Xunit;

namespace Enterprise.Tests.P394;

/// <summary>
/// The tag events of the catalog's SQL ledger forwarded to the message bus through the service's start; the
/// ledger is part 017's in-memory queue and the bus a recording publisher, or the program's own over Event Hubs.
/// </summary>
public sealed class MessageBusForwardingTests
{
    private const string ComponentId = "MessageBusForwarderSubscriber";
    private static readonly string Account = Guid.NewGuid().ToString();

    private sealed class Bus : IMessageBusPublisherFactory, IMessageBusPublisher
    {
        public List<(string Topic, string Scope, string Client)> Publishers { get; } = new();
        public List<(CloudEvent Event, TenantInfo Tenant)> Published { get; } = new();

        public IMessageBusPublisher Create(string topic, string scope, string httpClientName)
        {
            Publishers.Add((topic, scope, httpClientName));
            return this;
        }

        public Task PublishAsync(CloudEvent cloudEvent, TenantInfo tenantInfo, CancellationToken cancellationToken)
        {
            lock (Published)
                Published.Add((cloudEvent, tenantInfo));
            return Task.CompletedTask;
        }
    }

    private static UiLedger Row(long id, string tenant, string eventName, string data)
    {
        var row = LedgerQueue.Row(id, tenant, data);
        row.EventName = eventName;
        return row;
    }

    /// <summary>The program's host, with the queue as its SQL ledger and the recording bus.</summary>
    private static IHost Host(LedgerQueue queue, Bus bus, bool enabled)
    {
        var builder = Program.CreateHostBuilder(new[]
        {
            ProgramFolder.ContentRootArgument("394_UiPathResourceCatalogServiceWebA"),
            $"--ResourceCatalogServiceSettings:MessageBusForwarderEnabled={enabled}",
            $"--ForwarderLedgerConfiguration:ComponentId={ComponentId}",
            "--ForwarderLedgerConfiguration:Enabled=true",
            "--ForwarderLedgerConfiguration:ConnectionString=Server=sql.local;Database=Ledger",
            "--ForwarderLedgerConfiguration:LedgerSubscriberDeliveryType=BatchAnyOrder",
            "--ForwarderLedgerConfiguration:LedgerSubscriberReliability=AckOnSuccess",
            "--ForwarderLedgerConfiguration:PollInterval=00:00:00.020",
        });
        builder.Services.AddSingleton<ILedgerSqlManager>(queue);
        builder.Services.AddSingleton<IMessageBusPublisherFactory>(bus);
        return builder.Build();
    }

    [Fact]
    public async Task Tag_ledger_events_are_published_to_the_tags_topic_as_cloud_events_and_acked()
    {
        var queue = new LedgerQueue(
            Row(1, "a", LedgerTopics.TagsCreate, $"{{\"AccountKey\":\"{Account}\",\"Name\":\"red\"}}"),
            Row(2, "b", LedgerTopics.TagsUpdate, "{\"Name\":\"blue\"}"),
            Row(3, "a", LedgerTopics.TagsDelete, $"{{\"AccountKey\":\"{Account}\"}}"));
        var bus = new Bus();
        using var host = Host(queue, bus, true);

        Assert.Equal(new long[] { 1, 2, 3 }, await queue.ForwardAsync(host.Services.GetRequiredService<ILedgerSubscriberForwarder>()));

        Assert.Equal(("RCS.Tags", "MB.Publisher.ResourceCatalog", "MB_S2S_Client"), Assert.Single(bus.Publishers));
        var created = bus.Published.Single(p => p.Event.Id == "E1");
        Assert.Equal("com.uipath.resourcecatalog.tag.created", created.Event.Type);
        Assert.Equal("red", ((JToken)created.Event.Data).Value<string>("Name"));
        Assert.Equal((Account, Guid.Parse("a".PadLeft(32, '0')).ToString()), (created.Tenant.AccountKey, created.Tenant.TenantKey));
        Assert.Same(TenantInfo.Null, bus.Published.Single(p => p.Event.Id == "E2").Tenant);
        Assert.Equal(new[] { "E1", "E3" }, bus.Published.Where(p => p.Tenant.AccountKey == Account).Select(p => p.Event.Id));
        Assert.Equal("com.uipath.resourcecatalog.tag.deleted", bus.Published.Single(p => p.Event.Id == "E3").Event.Type);
    }

    [Fact]
    public async Task An_unknown_event_stops_its_tenants_partition_and_stays_unsent()
    {
        var bus = new Bus();
        var forwarder = new ResourceCatalogMessageBusForwarder(bus, new TenantKeyPartitionStrategy(), NullLoggerFactory.Instance);

        var sent = await forwarder.SendMessagesAsync(new[]
        {
            Row(1, "a", "folders.create", "{}"), Row(2, "a", LedgerTopics.TagsCreate, "{}"), Row(3, "b", LedgerTopics.TagsCreate, "{}"),
        }.Select(r => new LedgerMessage { Entity = r }));

        Assert.Equal(new long[] { 3 }, sent);
        Assert.Equal("E3", Assert.Single(bus.Published).Event.Id);
    }

    [Fact]
    public async Task A_tag_event_that_the_event_hub_does_not_take_stays_unsent()
    {
        using var host = Program.CreateHostBuilder(new[] { ProgramFolder.ContentRootArgument("394_UiPathResourceCatalogServiceWebA"), "--MessageBus:ConnectionString=Endpoint=sb://127.0.0.1/;SharedAccessKeyName=k;SharedAccessKey=a2V5" }).Build();

        var sent = await host.Services.GetRequiredService<ILedgerForwarder>().SendMessagesAsync(new[] { new LedgerMessage { Entity = Row(1, "a", LedgerTopics.TagsCreate, "{}") } });

        Assert.Empty(sent);
    }

    [Fact]
    public void The_topic_factory_knows_only_the_message_bus_subscriber()
    {
        var topics = new LedgerTopicFactory().Create(ComponentId).ToList();

        Assert.Equal(new[] { "tags.create", "tags.update", "tags.delete" }, topics.Select(t => t.TopicName));
        Assert.All(topics, t => Assert.Equal(t.TopicName, t.EntityType));
        Assert.Throws<NotImplementedException>(() => new LedgerTopicFactory().Create("Other"));
    }

    [Fact]
    public async Task The_hosted_service_starts_the_forwarder_only_when_enabled_and_always_stops_it()
    {
        var disabledQueue = new LedgerQueue();
        using (var host = Host(disabledQueue, new Bus(), false))
        {
            var service = host.Services.GetServices<IHostedService>().OfType<EventsForwarderService>().Single();
            await service.StartAsync(CancellationToken.None);
            await service.StopAsync(CancellationToken.None);
        }
        Assert.Null(disabledQueue.ComponentId);

        var queue = new LedgerQueue();
        using (var host = Host(queue, new Bus(), true))
        {
            var service = host.Services.GetServices<IHostedService>().OfType<EventsForwarderService>().Single();
            await service.StartAsync(CancellationToken.None);
            await service.StopAsync(CancellationToken.None);
        }
        Assert.Equal(ComponentId, queue.ComponentId);
        Assert.Contains("Encrypt=False", queue.SqlConfig.ConnectionString);
    }

    [Fact]
    public void GetUri_reads_a_uri_setting_or_falls_back_to_the_default()
    {
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Orchestrator:Url"] = "https://orch.local/", ["Bad"] = "http://[",
        }).Build();
        var fallback = new Uri("https://default.local/");

        Assert.Equal(new Uri("https://orch.local/"), configuration.GetUri("Orchestrator:Url"));
        Assert.Same(fallback, configuration.GetUri("Bad", fallback));
        Assert.Same(fallback, configuration.GetUri("Missing", fallback));
    }
}
