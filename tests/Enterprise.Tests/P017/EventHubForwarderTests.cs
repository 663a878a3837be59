using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Azure.Messaging.EventHubs;
using Azure.Messaging.EventHubs.Producer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.SubscriberForwarders.Sql.EventHub;
using Xunit;

namespace Enterprise.Tests.P017
{
    public class EventHubForwarderTests
    {
        /// <summary>An event hub that keeps what it receives; its batches hold as many body bytes as the options allow.</summary>
        private sealed class Hub : IEventHubForwarderClient, IEventHubForwarderClientFactory
        {
            private int _sends;
            public List<(string PartitionKey, long[] Ids)> Received { get; } = new List<(string, long[])>();
            public int FailingSend { get; set; }
            public bool Disposed { get; private set; }

            public IEventHubForwarderClient Create(string clientName) => this;

            public ValueTask<IEventDataBatchSender> CreateBatchAsync(CreateBatchOptions options, bool throwExceptionOnSend, CancellationToken cancellationToken = default) =>
                new ValueTask<IEventDataBatchSender>(new Batch(this, options));

            public ValueTask DisposeAsync()
            {
                Disposed = true;
                return default;
            }

            private sealed class Batch : IEventDataBatchSender
            {
                private readonly Hub _hub;
                private readonly CreateBatchOptions _options;
                private readonly List<EventData> _events = new List<EventData>();

                public Batch(Hub hub, CreateBatchOptions options) => (_hub, _options) = (hub, options);

                public int Count => _events.Count;
                public long SizeInBytes => _events.Sum(e => (long)e.EventBody.ToArray().Length);
                public string EventHubFullyQualifiedNamespace => "hub.local";

                public bool TryAdd(EventData eventData)
                {
                    if (SizeInBytes + eventData.EventBody.ToArray().Length > _options.MaximumSizeInBytes)
                        return false;
                    _events.Add(eventData);
                    return true;
                }

                public Task<bool> SendAsync(CancellationToken token)
                {
                    lock (_hub)
                    {
                        if (++_hub._sends == _hub.FailingSend)
                            return Task.FromResult(false);
                        _hub.Received.Add((_options.PartitionKey, _events.Select(e => JObject.Parse(e.EventBody.ToString()).Value<string>("EventId")).Select(id => long.Parse(id.Substring(1))).ToArray()));
                        return Task.FromResult(true);
                    }
                }

                public void Dispose() { }
            }
        }

        private static long Size(UiPath.Platform.Ledger.Model.UiLedger row) => new LedgerMessage { Entity = row }.ToEventData().EventBody.ToArray().Length;

        private static LedgerMessage[] Messages(params UiPath.Platform.Ledger.Model.UiLedger[] rows) => rows.Select(r => new LedgerMessage { Entity = r }).ToArray();

        [Fact]
        public async Task The_subscriber_forwards_the_ledger_to_the_event_hub_by_tenant_partition_and_acks_what_was_sent()
        {
            var queue = new LedgerQueue(LedgerQueue.Row(1, "a", "{}"), LedgerQueue.Row(2, "b", "{}"), LedgerQueue.Row(3, "a", "{}"));
            var hub = new Hub();
            var services = queue.Services("EventHubForwarder");
            services.AddSingleton<IEventHubForwarderClientFactory>(hub);
            services.Configure<EventHubOptions>("EventHubForwarder", o => o.EventHubConnectionString = "Endpoint=sb://hub.local/;SharedAccessKeyName=k;SharedAccessKey=a2V5;EntityPath=ledger");
            using var provider = services.BuildServiceProvider();
            using var forwarder = ActivatorUtilities.CreateInstance<LedgerSqlSubscriberEventHubForwarder>(provider);

            Assert.Equal(new long[] { 1, 2, 3 }, await queue.ForwardAsync(forwarder));

            Assert.Equal("EventHubForwarder", queue.ComponentId);
            Assert.Equal(new long[] { 1, 3 }, hub.Received.Single(r => r.PartitionKey.EndsWith("a")).Ids);
            Assert.Equal(new long[] { 2 }, hub.Received.Single(r => r.PartitionKey.EndsWith("b")).Ids);
            Assert.True(hub.Disposed);
        }

        [Fact]
        public async Task Full_batches_are_sent_in_turn_and_a_failed_send_stops_its_partition()
        {
            var rows = Enumerable.Range(1, 5).Select(i => LedgerQueue.Row(i, "a", "{\"n\":" + i + "}")).ToArray();
            var batchSize = Size(rows[0]) * 2 + 10;
            var hub = new Hub { FailingSend = 2 };
            var forwarder = new EventHubLedgerForwarder("c", NullLogger.Instance, batchSize, false, hub, new LedgerQueue());

            var sent = await forwarder.SendMessagesAsync(Messages(rows));

            Assert.Equal(new long[] { 1, 2 }, sent.OrderBy(i => i));
            Assert.Equal(new long[] { 1, 2 }, Assert.Single(hub.Received).Ids);
        }

        [Fact]
        public async Task A_message_larger_than_a_batch_is_skipped_as_sent_only_when_skipping_is_on()
        {
            var small = LedgerQueue.Row(1, "a", "{}");
            var large = LedgerQueue.Row(2, "a", "\"" + new string('x', 2000) + "\"");
            var batchSize = Size(small) * 2;

            var skipping = new Hub();
            var sent = await new EventHubLedgerForwarder("c", null, batchSize, true, skipping, new LedgerQueue()).SendMessagesAsync(Messages(small, large));
            Assert.Equal(new long[] { 1, 2 }, sent.OrderBy(i => i));
            Assert.Equal(new long[] { 1 }, skipping.Received.Single().Ids);

            var blocking = new Hub();
            Assert.Empty(await new EventHubLedgerForwarder("c", null, batchSize, false, blocking, new LedgerQueue()).SendMessagesAsync(Messages(large)));
            Assert.Empty(blocking.Received);
        }

        [Fact]
        public void A_ledger_entry_becomes_a_versioned_json_event_with_its_correlation_id()
        {
            var row = LedgerQueue.Row(7, "a", "{\"Id\":7}");
            row.CorrelationId = Guid.NewGuid();

            var data = new LedgerMessage { Entity = row }.ToEventData();

            var body = JObject.Parse(Encoding.UTF8.GetString(data.EventBody.ToArray()));
            Assert.Equal(("E7", "job.created", "{\"Id\":7}"), (body.Value<string>("EventId"), body.Value<string>("EventName"), body.Value<string>("EventContent")));
            Assert.Equal(row.TenantKey, Guid.Parse(body.Value<string>("TenantKey")));
            Assert.Equal(("application/json", row.CorrelationId.ToString(), (object)1), (data.ContentType, data.CorrelationId, data.Properties["@version"]));
        }

        [Fact]
        public void The_client_factory_keeps_one_client_per_name_and_refuses_one_without_a_connection_string()
        {
            var services = new ServiceCollection().AddLogging();
            services.Configure<EventHubOptions>("jobs", o => o.EventHubConnectionString = "Endpoint=sb://hub.local/;SharedAccessKeyName=k;SharedAccessKey=a2V5;EntityPath=ledger");
            using var provider = services.BuildServiceProvider();
            var factory = ActivatorUtilities.CreateInstance<EventHubForwarderClientFactory>(provider);

            Assert.Same(factory.Create("jobs"), factory.Create("jobs"));
            Assert.Throws<ArgumentException>(() => factory.Create("queues"));
            Assert.Throws<ArgumentNullException>(() => factory.Create(null));
        }
    }
}
