using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DataAccess.Ledger;
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Config;
using DataAccess.Ledger.Interfaces;
using DataAccess.Ledger.Model;
using DataAccess.Ledger.Provider;
using DataAccess.Ledger.PubSub;
using DataAccess.Ledger.Publishers;
using DataAccess.Ledger.Subscribers;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Enterprise.Tests.P104
{
    // The factory resolves components from one static provider, so these run one at a time.
    [Collection("P104 ledger")]
    public class LedgerTests
    {
        [Fact]
        public async Task Saving_RecordsCreateUpdateAndDeleteRows()
        {
            using var host = LedgerHost.Build(LedgerHost.Config());
            using var connection = LedgerHost.OpenDatabase();
            using var context = ShopContext.Open(host, connection);

            var order = new Order { Name = "first" };
            context.Orders.Add(order);
            Assert.Equal(1, await context.SaveChangesAsync());
            order.Name = "renamed";
            await context.SaveChangesAsync();
            context.Orders.Remove(order);
            await context.SaveChangesAsync();

            var rows = await context.LedgerEntities.AsNoTracking().OrderBy(x => x.LedgerId).ToListAsync();
            Assert.Equal(new[] { LedgerState.Create, LedgerState.Update, LedgerState.Delete }, rows.Select(x => x.State));
            Assert.All(rows, x => Assert.Equal(order.Id.ToString(), x.EntityId));
            Assert.Equal("Order", rows[0].EntityName);
            Assert.Contains("\"first\"", rows[0].CustomData);
            Assert.Contains("\"renamed\"", rows[1].CustomData);
        }

        [Fact]
        public async Task Saving_WithTheLedgerDisabled_WritesNoRows()
        {
            using var host = LedgerHost.Build(LedgerHost.Config(enabled: false));
            using var connection = LedgerHost.OpenDatabase();
            using var context = ShopContext.Open(host, connection);

            context.Orders.Add(new Order { Name = "x" });
            await context.SaveChangesAsync();

            Assert.Equal(1, await context.Orders.CountAsync());
            Assert.Equal(0, await context.LedgerEntities.CountAsync());
        }

        [Fact]
        public async Task Saving_RollsTheEntityBack_WhenItsLedgerRowFails()
        {
            using var host = LedgerHost.Build(LedgerHost.Config());
            using var connection = LedgerHost.OpenDatabase();
            using var context = ShopContext.Open(host, connection);
            // The database refuses the Create row, so the second save inside the transaction fails.
            context.Database.ExecuteSqlRaw("CREATE TRIGGER RefuseLedger BEFORE INSERT ON Ledger BEGIN SELECT RAISE(ABORT, 'refused'); END");

            context.Orders.Add(new Order { Name = "first" });
            await Assert.ThrowsAsync<DbUpdateException>(() => context.SaveChangesAsync());

            Assert.Equal(0, await context.Orders.AsNoTracking().CountAsync());
        }

        [Fact]
        public void Factory_ComposesAPubSubFromItsConfiguredParts()
        {
            using var host = LedgerHost.Build(LedgerHost.Config());
            var factory = host.GetRequiredService<LedgerFactory>();

            var pubSub = factory.GetNewLedgerPubSub("pubsub");

            Assert.IsType<LedgerPubSub>(pubSub);
            Assert.IsType<LedgerRedisPublisher>(pubSub.Publisher);
            Assert.IsType<LedgerSubscriberRedis>(pubSub.Subscriber);
            Assert.Equal("sub", pubSub.Subscriber.ComponentId);
        }

        [Fact]
        public void Factory_ReturnsNullForUnknownIdsAndOtherClassTypes()
        {
            var config = LedgerHost.Config();
            config.Publishers[0].LedgerComponentClassType = LedgerComponentClassType.LedgerSubscriberRedis;
            using var host = LedgerHost.Build(config);
            var factory = host.GetRequiredService<LedgerFactory>();

            Assert.Null(factory.GetNewLedgerPublisher("pub"));
            Assert.Null(factory.GetNewLedgerSubscriber("nobody"));
        }

        [Fact]
        public async Task Saving_PublishesTheLedgerRowToRedisSubscribers()
        {
            using var host = LedgerHost.Build(LedgerHost.Config());
            var factory = host.GetRequiredService<LedgerFactory>();
            var name = Guid.NewGuid().ToString();
            var received = new TaskCompletionSource<LedgerMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
            var subscriber = factory.GetNewLedgerSubscriber("sub");
            subscriber.Subscribe(new[] { new LedgerTopic { TopicName = "Order", EntityType = "Order" } }, m =>
            {
                if (m.Entity.CustomData?.Contains(name) == true)
                    received.TrySetResult(m);
                return Task.FromResult(true);
            });
            Assert.Equal(LedgerTaskStatus.Success, await subscriber.StartAsync(CancellationToken.None));
            using var connection = LedgerHost.OpenDatabase();
            using var context = ShopContext.Open(host, connection, publisherId: "pub");

            context.Orders.Add(new Order { Name = name });
            await context.SaveChangesAsync();

            var message = await received.Task.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal(LedgerState.Create, message.Entity.State);
            Assert.Equal("sub", message.SubscriberId);
            await subscriber.StopAsync(CancellationToken.None);
        }

        [Fact]
        public async Task SubProv_CommitsReceivedRowsThroughTheProvider()
        {
            using var host = LedgerHost.Build(LedgerHost.Config());
            var factory = host.GetRequiredService<LedgerFactory>();
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            using var target = new LedgerDBContext(new DbContextOptionsBuilder<LedgerDBContext>().UseSqlite("Data Source=" + file).Options);
            target.Database.EnsureCreated();
            var subProv = factory.GetNewLedgerSubProv("subprov");
            ((LedgerEFSqlProvider)subProv.Provider).SetDBContext(target);
            subProv.Subscriber.Subscribe(new[] { new LedgerTopic { TopicName = "Order", EntityType = "Order" } }, m => Task.FromResult(true));
            Assert.Equal(LedgerTaskStatus.Success, await subProv.StartAsync(CancellationToken.None));
            var publisher = factory.GetNewLedgerPublisher("pub");
            await publisher.StartAsync(CancellationToken.None);
            var id = Random.Shared.NextInt64(1, long.MaxValue);

            Assert.Equal(LedgerTaskStatus.Success, await publisher.PublishAsync(new LedgerMessage { Entity = new UiLedger { LedgerId = id, EntityId = "1", EntityName = "Order", State = LedgerState.Create, CreationTime = DateTime.UtcNow } }));

            // Read through a second connection: the subscriber writes on its own thread.
            using var reader = new SqliteConnection("Data Source=" + file);
            reader.Open();
            var query = reader.CreateCommand();
            query.CommandText = "SELECT COUNT(*) FROM Ledger WHERE LedgerId = " + id;
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while ((long)query.ExecuteScalar() == 0 && DateTime.UtcNow < deadline)
                await Task.Delay(50);
            Assert.Equal(1L, (long)query.ExecuteScalar());
            await subProv.StopAsync(CancellationToken.None);
            await publisher.StopAsync(CancellationToken.None);
            SqliteConnection.ClearAllPools();
            File.Delete(file);
        }

        [Fact]
        public async Task Components_RefuseWorkOutsideTheirRunningState()
        {
            using var host = LedgerHost.Build(LedgerHost.Config());
            var factory = host.GetRequiredService<LedgerFactory>();
            var publisher = factory.GetNewLedgerPublisher("pub");
            var subscriber = factory.GetNewLedgerSubscriber("sub");

            var notStarted = await Assert.ThrowsAsync<LedgerInvalidOperation>(() => publisher.PublishAsync(new LedgerMessage()));
            var noTopics = Assert.Throws<LedgerInvalidOperation>(() => subscriber.Subscribe(Array.Empty<LedgerTopic>(), m => Task.FromResult(true)));

            Assert.Equal(LedgerInvalidOperationCode.ComponentDisabled, notStarted.StatusCode);
            Assert.Equal(LedgerInvalidOperationCode.SubscriberNoTopics, noTopics.StatusCode);
        }

        [Fact]
        public async Task RedisSubscriber_FailsToStartWithoutAServer()
        {
            using var host = LedgerHost.Build(LedgerHost.Config());
            var subscriber = host.GetRequiredService<LedgerFactory>().GetNewLedgerSubscriber("sub");
            subscriber.ConnectionString = "127.0.0.1:1,connectTimeout=500";
            subscriber.Subscribe(new[] { new LedgerTopic { TopicName = "Order", EntityType = "Order" } }, m => Task.FromResult(true));

            Assert.Equal(LedgerTaskStatus.Fail, await subscriber.StartAsync(CancellationToken.None));
            await Assert.ThrowsAsync<LedgerInvalidOperation>(() => subscriber.StopAsync(CancellationToken.None));
        }

        [Fact]
        public void ConfigureLedgerDatabase_MigratesUpToTheServerDespiteTheSnapshot()
        {
            // No SQL Server here: the migration must get past EF's model check to the connection.
            var services = new ServiceCollection();
            var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["LedgerConfiguration:Schema"] = "ledger" }).Build();
            var connectionString = "Server=127.0.0.1,1;Database=ledger;User Id=u;Password=p;TrustServerCertificate=true;Connect Timeout=1";

            Assert.ThrowsAny<DbException>(() => LedgerFactory.ConfigureLedgerDatabase(services, config, connectionString));
            using var context = services.BuildServiceProvider().GetRequiredService<LedgerDBContext>();
            Assert.ThrowsAny<DbException>(() => context.Database.Migrate());
        }

        [Fact]
        public async Task PubSub_ForwardsSqlLedgerRowsToRedis()
        {
            using var host = LedgerHost.Build(LedgerHost.Config());
            var factory = host.GetRequiredService<LedgerFactory>();
            var first = Random.Shared.NextInt64(1, long.MaxValue - 2);
            var topics = new[] { new LedgerTopic { TopicName = "Order", EntityType = "Order" } };
            var forwarded = new System.Collections.Concurrent.ConcurrentDictionary<long, bool>();
            var listener = factory.GetNewLedgerSubscriber("sub");
            listener.Subscribe(topics, m =>
            {
                forwarded[m.Entity.LedgerId] = true;
                return Task.FromResult(true);
            });
            await listener.StartAsync(CancellationToken.None);
            var manager = new QueueSqlManager(first, first + 1);
            var pubSub = factory.GetNewLedgerPubSub("pubsub");
            pubSub.Subscriber = new LedgerSubscriberSql(manager, NullLogger<LedgerSubscriberSql>.Instance) { Enabled = true, ComponentId = "sql", LedgerSubscriberReliability = LedgerSubscriberReliability.AckOnSuccess };
            pubSub.Subscriber.Subscribe(topics, m => Task.FromResult(false));

            Assert.Equal(LedgerTaskStatus.Success, await pubSub.StartAsync(CancellationToken.None));

            Assert.Equal(first + 1, await manager.Acked.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (!(forwarded.ContainsKey(first) && forwarded.ContainsKey(first + 1)) && DateTime.UtcNow < deadline)
                await Task.Delay(50);
            Assert.True(forwarded.ContainsKey(first) && forwarded.ContainsKey(first + 1));
            Assert.Equal(LedgerTaskStatus.Success, await pubSub.StopAsync(CancellationToken.None));
            await listener.StopAsync(CancellationToken.None);
        }

        private static LedgerSubscriberSql InOrderSubscriber(QueueSqlManager manager) =>
            new LedgerSubscriberSql(manager, NullLogger<LedgerSubscriberSql>.Instance)
            {
                Enabled = true,
                ComponentId = "sql",
                LedgerSubscriberDeliveryType = LedgerSubscriberDeliveryType.InOrder,
                LedgerSubscriberReliability = LedgerSubscriberReliability.AckOnSuccess,
            };

        [Fact]
        public async Task SqlSubscriber_InOrder_AcksUpToTheFirstUnhandledMessage()
        {
            var manager = new QueueSqlManager(5, 6, 7, 8);
            var subscriber = InOrderSubscriber(manager);
            subscriber.Subscribe(new[] { new LedgerTopic { TopicName = "Order" } }, m => Task.FromResult(m.Entity.LedgerId != 7));

            await subscriber.StartAsync(CancellationToken.None);
            var acked = await manager.Acked.Task.WaitAsync(TimeSpan.FromSeconds(10));
            await subscriber.StopAsync(CancellationToken.None);

            Assert.Equal(6, acked);
        }

        [Fact]
        public async Task SqlSubscriber_StaysStoppedWhenItsManagerFailsToInitialize()
        {
            var manager = new QueueSqlManager(5) { InitializeStatus = LedgerTaskStatus.Fail };
            var subscriber = InOrderSubscriber(manager);
            subscriber.Subscribe(new[] { new LedgerTopic { TopicName = "Order" } }, m => Task.FromResult(true));

            Assert.Equal(LedgerTaskStatus.Fail, await subscriber.StartAsync(CancellationToken.None));
            // A started subscriber scans at once and acknowledges the queued row.
            await Task.Delay(500);
            Assert.False(manager.Acked.Task.IsCompleted);
            subscriber.Dispose();
        }

        /// <summary>Hands the subscriber one batch of ledger rows, then nothing.</summary>
        private sealed class QueueSqlManager : ILedgerSqlManager
        {
            private long[] _batch;
            public readonly TaskCompletionSource<long> Acked = new TaskCompletionSource<long>();

            public QueueSqlManager(params long[] ids) => _batch = ids;

            public LedgerSubscriberSqlConfiguration SqlConfig { get; set; } = new LedgerSubscriberSqlConfiguration();
            public void LoadConfig(string componentId, string context, string connectionString, LedgerSubscriberDeliveryType deliveryType, IEnumerable<LedgerTopic> topics) { }
            public LedgerTaskStatus InitializeStatus { get; set; } = LedgerTaskStatus.Success;
            public Task<LedgerTaskStatus> InitializeAsync(CancellationToken cancellationToken = default) => Task.FromResult(InitializeStatus);

            public Task<ICollection<LedgerMessage>> GetLedgerMessageAsync(CancellationToken cancellationToken = default)
            {
                var batch = Interlocked.Exchange(ref _batch, Array.Empty<long>());
                return Task.FromResult<ICollection<LedgerMessage>>(batch.Select(id => new LedgerMessage { Entity = new UiLedger { LedgerId = id } }).ToList());
            }

            public Task AckMessagesInOrderAsync(long lastMessageProcessed, CancellationToken cancellationToken = default)
            {
                Acked.TrySetResult(lastMessageProcessed);
                return Task.CompletedTask;
            }

            public Task AckAnyOrderMessagesAsync(IEnumerable<long> messagesToBeAcked, CancellationToken cancellationToken = default) => Task.CompletedTask;
        }
    }
}
