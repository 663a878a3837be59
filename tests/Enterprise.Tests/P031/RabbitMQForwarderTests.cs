using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using Enterprise.Tests.P017;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.SubscriberForwarders.Core;
using UiPath.Platform.Ledger.SubscriberForwarders.Sql.RabbitMQ;
using Xunit;

namespace Enterprise.Tests.P031
{
    public class RabbitMQForwarderTests
    {
        /// <summary>A publisher that keeps what it is asked to send (no broker here).</summary>
        private sealed class Publisher : IRabbitMQPublisher, IRabbitMQPublisherFactory
        {
            public List<string> Calls { get; } = new List<string>();
            public string Name { get; private set; }

            public IRabbitMQPublisher Create(string publisherName)
            {
                Name = publisherName;
                return this;
            }

            public List<long> SendMessages(IEnumerable<LedgerMessage> ledgerMessages, string partitionKey, CancellationToken cancellationToken = default)
            {
                var ids = ledgerMessages.Select(m => m.Entity.LedgerId).ToList();
                lock (Calls)
                    Calls.Add(partitionKey.Last() + ":" + string.Join(",", ids));
                return ids;
            }

            public void Start(CancellationToken cancellationToken) => Calls.Add("start");
            public void Stop(CancellationToken cancellationToken) => Calls.Add("stop");
            public void Dispose() => Calls.Add("dispose");
        }

        [Fact]
        public async System.Threading.Tasks.Task The_subscriber_publishes_each_tenant_partition_and_acks_the_published_ledger_ids()
        {
            var queue = new LedgerQueue(LedgerQueue.Row(1, "a", "{}"), LedgerQueue.Row(2, "b", "{}"), LedgerQueue.Row(3, "a", "{}"), LedgerQueue.Row(4, "c", "{}"));
            var publisher = new Publisher();
            var services = queue.Services("RabbitMQForwarder");
            services.AddSingleton<IRabbitMQPublisherFactory>(publisher);
            services.Configure<RabbitMQOptions>("RabbitMQForwarder", o => o.MaxChannelsPerConnection = 2);
            using var provider = services.BuildServiceProvider();
            using var forwarder = ActivatorUtilities.CreateInstance<LedgerSqlSubscriberRabbitMQForwarder>(provider);

            Assert.Equal(new long[] { 1, 2, 3, 4 }, await queue.ForwardAsync(forwarder));

            Assert.Equal("RabbitMQForwarder", publisher.Name);
            Assert.Equal("start", publisher.Calls.First());
            Assert.Equal(new[] { "a:1,3", "b:2", "c:4" }, publisher.Calls.Skip(1).Take(3).OrderBy(c => c));
            Assert.Equal(new[] { "stop", "dispose" }, publisher.Calls.Skip(4));
        }

        [Fact]
        public void The_publisher_needs_an_exchange_and_a_reachable_broker_before_it_sends()
        {
            var options = new RabbitMQOptions { HostUrl = "127.0.0.1", UserName = "ledger", Password = "ledger", RequestedConnectionTimeout = TimeSpan.FromSeconds(2) };
            var publisher = new RabbitMQPublisher(options, NullLogger.Instance, new LedgerMessageJsonSerializer());

            Assert.Throws<ArgumentNullException>(() => publisher.Start(CancellationToken.None));
            options.ExchangeName = "ledger";
            Assert.Throws<ForwarderConnectionException>(() => publisher.Start(CancellationToken.None));
            Assert.Throws<ForwarderNotInitializedException>(() => publisher.SendMessages(new[] { new LedgerMessage { Entity = LedgerQueue.Row(1, "a", "{}") } }, "a"));
        }

        [Fact]
        public void A_ledger_entry_is_published_as_the_event_envelope_on_the_versioned_exchange()
        {
            var row = LedgerQueue.Row(5, "a", "{\"Id\":5}");

            using var json = JsonDocument.Parse(new LedgerMessageJsonSerializer().ToByteData(new LedgerMessage { Entity = row }));

            Assert.Equal(("E5", "job.created", "{\"Id\":5}", row.TenantKey), (json.RootElement.GetProperty("EventId").GetString(),
                json.RootElement.GetProperty("EventName").GetString(), json.RootElement.GetProperty("EventContent").GetString(), (Guid?)json.RootElement.GetProperty("TenantKey").GetGuid()));
            Assert.Equal("ledger-v1", new RabbitMQOptions { ExchangeName = "ledger" }.FullExchangeName());
        }
    }
}
