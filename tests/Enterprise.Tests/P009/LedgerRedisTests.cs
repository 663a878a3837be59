using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Extensions;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.Managers;
using UiPath.Platform.Ledger.Model;
using UiPath.Platform.Ledger.PubSub;
using UiPath.Platform.Ledger.Publishers;
using UiPath.Platform.Ledger.SubProv;
using UiPath.Platform.Ledger.Subscribers;
using Xunit;

namespace Enterprise.Tests.P009
{
    /// <summary>
    /// Runs against the Redis server on 127.0.0.1:6379. Every test message carries its own entity id
    /// and receivers wait for that id, since other tests may use the same default channel.
    /// </summary>
    public class LedgerRedisTests
    {
        private const string Redis = "127.0.0.1:6379";

        private static LedgerSubscriberRedis Subscriber(string entityId, TaskCompletionSource<LedgerMessage> received)
        {
            var subscriber = new LedgerSubscriberRedis(NullLogger<LedgerSubscriberRedis>.Instance, new LedgerManagerRedis(NullLogger<LedgerManagerRedis>.Instance))
            {
                ComponentId = "orders-subscriber",
                ConnectionString = Redis,
                Enabled = true,
                LedgerSubscriberReliability = LedgerSubscriberReliability.AckOnSuccess,
            };
            subscriber.Subscribe(new[] { new LedgerTopic { TopicName = "Orders", EntityType = "Order" } }, (message, ct) =>
            {
                if (message.Entity.EntityId == entityId)
                    received.TrySetResult(message);
                return Task.CompletedTask;
            });
            return subscriber;
        }

        private static LedgerMessage Message(string entityId) =>
            new LedgerMessage { Entity = new UiLedger { LedgerId = 7, EntityId = entityId, EntityName = "Order", EventName = "OrderCreated", State = LedgerState.Create } };

        [Fact]
        public async Task A_connection_that_fails_is_logged_without_its_password()
        {
            var log = new ListLogger();
            var manager = new LedgerManagerRedis(log)
            {
                Config = new LedgerManagerRedisConfiguration { ComponentId = "orders", InstanceId = "1", ConnectionString = "127.0.0.1:1,password=s3cret,connectTimeout=500" },
            };

            Assert.Equal(LedgerTaskStatus.Fail, await manager.InitializeAsync());
            Assert.NotEmpty(log.Lines);
            Assert.DoesNotContain(log.Lines, line => line.Contains("s3cret"));
        }

        private sealed class ListLogger : ILogger<LedgerManagerRedis>
        {
            public List<string> Lines { get; } = new();
            public IDisposable BeginScope<TState>(TState state) => null;
            public bool IsEnabled(LogLevel logLevel) => true;
            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                lock (Lines)
                    Lines.Add(formatter(state, exception));
            }
        }

        [Fact]
        public async Task Published_messages_reach_the_subscriber_started_with_its_options()
        {
            var entityId = Guid.NewGuid().ToString();
            var received = new TaskCompletionSource<LedgerMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
            var subscriber = Subscriber(entityId, received);
            subscriber.Enabled = false;
            subscriber.ComponentId = null;
            var publisher = new LedgerRedisPublisher(NullLogger<LedgerRedisPublisher>.Instance, new LedgerManagerRedis(NullLogger<LedgerManagerRedis>.Instance))
            {
                ComponentId = "orders-publisher",
                ConnectionString = Redis,
                Enabled = true,
                LedgerPublisherReliability = LedgerPublisherReliability.Wait,
            };

            var options = new LedgerSubscriberConfig
            {
                Enabled = true,
                ComponentId = "orders-subscriber",
                ConnectionString = Redis,
                LedgerSubscriberReliability = LedgerSubscriberReliability.AckOnSuccess,
            };

            Assert.Equal(LedgerTaskStatus.Success, await subscriber.StartWithOptionsAsync(options, CancellationToken.None));
            Assert.Contains("\"ComponentId\":\"orders-subscriber\"", subscriber.Context);
            Assert.Equal(LedgerTaskStatus.Success, await publisher.StartAsync());
            Assert.Equal(LedgerTaskStatus.Success, await publisher.PublishAsync(new[] { Message(entityId) }));

            var message = await received.Task.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal("OrderCreated", message.Entity.EventName);
            Assert.Equal(7, message.Entity.LedgerId);
            Assert.Equal("orders-subscriber", message.SubscriberId);
            Assert.Equal(subscriber.InstanceId, message.ClientId);

            Assert.Equal(LedgerTaskStatus.Success, await subscriber.StopAsync());
            Assert.Equal(LedgerTaskStatus.Success, await publisher.StopAsync());
            await Assert.ThrowsAsync<LedgerInvalidOperation>(() => publisher.PublishAsync(Message(entityId)));
        }

        [Fact]
        public async Task PubSub_hands_each_received_message_to_its_publisher()
        {
            var entityId = Guid.NewGuid().ToString();
            var subscriber = Subscriber(entityId, new TaskCompletionSource<LedgerMessage>());
            var forwarded = new Recorder(entityId);
            var pubSub = new LedgerPubSub(NullLogger<LedgerPubSub>.Instance) { Enabled = true, Publisher = forwarded, Subscriber = subscriber };
            var sender = new LedgerRedisPublisher(NullLogger<LedgerRedisPublisher>.Instance, new LedgerManagerRedis(NullLogger<LedgerManagerRedis>.Instance))
            {
                ConnectionString = Redis,
                Enabled = true,
                LedgerPublisherReliability = LedgerPublisherReliability.Wait,
            };

            Assert.Equal(LedgerTaskStatus.Success, await pubSub.StartAsync());
            await sender.StartAsync();
            await sender.PublishAsync(Message(entityId));

            Assert.Equal("OrderCreated", (await forwarded.Published.Task.WaitAsync(TimeSpan.FromSeconds(10))).Entity.EventName);
            Assert.Equal(LedgerTaskStatus.Success, await pubSub.StopAsync());
            Assert.Equal("start;stop;", forwarded.Calls);
        }

        [Fact]
        public async Task SubProv_commits_each_received_entity_through_its_provider()
        {
            var entityId = Guid.NewGuid().ToString();
            var provider = new Provider(entityId);
            var subProv = new LedgerSubProv(NullLogger<LedgerSubProv>.Instance) { Enabled = true, Provider = provider, Subscriber = Subscriber(entityId, new TaskCompletionSource<LedgerMessage>()) };
            var sender = new LedgerRedisPublisher(NullLogger<LedgerRedisPublisher>.Instance, new LedgerManagerRedis(NullLogger<LedgerManagerRedis>.Instance))
            {
                ConnectionString = Redis,
                Enabled = true,
                LedgerPublisherReliability = LedgerPublisherReliability.Wait,
            };

            Assert.Equal(LedgerTaskStatus.Success, await subProv.StartAsync());
            await sender.StartAsync();
            await sender.PublishAsync(Message(entityId));

            Assert.Equal(7, (await provider.Committed.Task.WaitAsync(TimeSpan.FromSeconds(10))).LedgerId);
            Assert.Equal(LedgerTaskStatus.Success, await subProv.StopAsync());
        }

        [Fact]
        public async Task Components_refuse_to_start_disabled_and_pub_sub_fails_without_both_sides()
        {
            var publisher = new LedgerRedisPublisher(NullLogger<LedgerRedisPublisher>.Instance, new LedgerManagerRedis(NullLogger<LedgerManagerRedis>.Instance)) { ConnectionString = Redis };
            Assert.Equal(LedgerInvalidOperationCode.ComponentDisabled, (await Assert.ThrowsAsync<LedgerInvalidOperation>(() => publisher.StartAsync())).StatusCode);

            var subscriber = Subscriber(Guid.NewGuid().ToString(), new TaskCompletionSource<LedgerMessage>());
            subscriber.Enabled = false;
            Assert.Equal(LedgerInvalidOperationCode.ComponentDisabled, (await Assert.ThrowsAsync<LedgerInvalidOperation>(() => subscriber.StartAsync())).StatusCode);

            await Assert.ThrowsAsync<LedgerInvalidOperation>(() => new LedgerPubSub(NullLogger<LedgerPubSub>.Instance).StartAsync());
            Assert.Equal(LedgerTaskStatus.Fail, await new LedgerPubSub(NullLogger<LedgerPubSub>.Instance) { Enabled = true, Subscriber = subscriber }.StartAsync());
        }

        [Fact]
        public void Each_bound_subscriber_config_keeps_its_own_dead_letter_settings()
        {
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["Orders:DlqOptions:BatchSizeDlq"] = "10",
                ["Invoices:DlqOptions:BatchSizeDlq"] = "20",
            }).Build();

            var orders = configuration.GetSection("Orders").Get<LedgerSubscriberSqlConfiguration>();
            var invoices = configuration.GetSection("Invoices").Get<LedgerSubscriberSqlConfiguration>();

            Assert.Equal(10, orders.DlqOptions.BatchSizeDlq);
            Assert.Equal(20, invoices.DlqOptions.BatchSizeDlq);
        }

        [Fact]
        public async Task A_cleaner_started_again_after_a_stop_scans_again()
        {
            var log = new ListLogger();
            var cleaner = new LedgerCleanerSqlBase(log, SqliteFactory.Instance)
            {
                ComponentId = "cleaner",
                ConnectionString = "Data Source=:memory:",
                Enabled = true,
                CleanerConfig = new LedgerCleanerConfig { PollInterval = TimeSpan.FromMilliseconds(20) },
            };

            await cleaner.StartAsync();
            await cleaner.StopAsync();
            log.Lines.Clear();
            Assert.Equal(LedgerTaskStatus.Success, await cleaner.StartAsync());
            // The scans log from the cleaner's timer loop: wait for one, not a fixed time.
            bool Scanned()
            {
                lock (log.Lines)
                    return log.Lines.Exists(line => line.StartsWith("ScanLedgerForOldMessagesAsync -"));
            }
            for (var deadline = DateTime.UtcNow.AddSeconds(10); !Scanned() && DateTime.UtcNow < deadline;)
                await Task.Delay(20);
            await cleaner.StopAsync();

            Assert.Contains(log.Lines, line => line.StartsWith("ScanLedgerForOldMessagesAsync -"));
        }

        [Fact]
        public void Subscribe_rejects_missing_topics_and_callbacks_with_their_codes()
        {
            var subscriber = new LedgerSubscriberRedis(NullLogger<LedgerSubscriberRedis>.Instance, new LedgerManagerRedis(NullLogger<LedgerManagerRedis>.Instance));
            var topics = new[] { new LedgerTopic { TopicName = "Orders", EntityType = "Order" } };

            LedgerInvalidOperationCode Code(Action subscribe) => Assert.Throws<LedgerInvalidOperation>(subscribe).StatusCode;

            Assert.Equal(LedgerInvalidOperationCode.SubscriberNoTopics, Code(() => subscriber.Subscribe(new LedgerTopic[0], (m, ct) => Task.CompletedTask)));
            Assert.Equal(LedgerInvalidOperationCode.SubscriberNoCallbackHandler, Code(() => subscriber.Subscribe(topics, null)));
            Assert.Equal(LedgerInvalidOperationCode.SubscriberNoBatchCallbackHandler, Code(() => subscriber.BatchSubscribe(topics, null)));
            Assert.Null(subscriber.Topics);
        }

        private sealed class Provider : ILedgerProvider
        {
            private readonly string _entityId;
            public readonly TaskCompletionSource<UiLedger> Committed = new TaskCompletionSource<UiLedger>(TaskCreationOptions.RunContinuationsAsynchronously);

            public Provider(string entityId) => _entityId = entityId;

            public bool Enabled { get; set; } = true;
            public string ComponentId { get; set; }
            public string InstanceId { get; } = "provider";
            public string ConnectionString { get; set; }

            public void AddEntityToLedger(UiLedger entity) => throw new NotSupportedException();

            public void AddEntitiesToLedger(IEnumerable<UiLedger> entities) => throw new NotSupportedException();

            public Task<int> CommitAsync(UiLedger entity)
            {
                if (entity.EntityId == _entityId)
                    Committed.TrySetResult(entity);
                return Task.FromResult(1);
            }

            public Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken) => Task.FromResult(LedgerTaskStatus.Success);

            public Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken) => Task.FromResult(LedgerTaskStatus.Success);
        }

        private sealed class Recorder : ILedgerPublisher
        {
            private readonly string _entityId;
            public readonly TaskCompletionSource<LedgerMessage> Published = new TaskCompletionSource<LedgerMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
            public string Calls = "";

            public Recorder(string entityId) => _entityId = entityId;

            public bool Enabled { get; set; } = true;
            public string ComponentId { get; set; }
            public string InstanceId { get; } = "recorder";
            public string ConnectionString { get; set; }
            public bool EstablishNewConnection { get; set; }
            public LedgerPublisherReliability LedgerPublisherReliability { get; set; } = LedgerPublisherReliability.Wait;

            public Task<LedgerTaskStatus> PublishAsync(LedgerMessage message)
            {
                if (message.Entity.EntityId == _entityId)
                    Published.TrySetResult(message);
                return Task.FromResult(LedgerTaskStatus.Success);
            }

            public Task<LedgerTaskStatus> PublishAsync(IEnumerable<LedgerMessage> messages) => throw new NotSupportedException();

            public Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken)
            {
                Calls += "start;";
                return Task.FromResult(LedgerTaskStatus.Success);
            }

            public Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken)
            {
                Calls += "stop;";
                return Task.FromResult(LedgerTaskStatus.Success);
            }
        }
    }
}
