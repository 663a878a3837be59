using System.Collections.Generic;
using DataAccess.Ledger;
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Config;
using DataAccess.Ledger.Core.Common;
using DataAccess.Ledger.Interfaces;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;

namespace Enterprise.Tests.P104
{
    /// <summary>
    /// Joins the ledger library as a host program does: logging, the bound configuration, the
    /// factory and LedgerFactory.ConfigureLedgerTypes on one service collection.
    /// </summary>
    internal static class LedgerHost
    {
        // The Redis server that .ci/run starts on this machine.
        public const string Redis = "127.0.0.1:6379";

        public static ServiceProvider Build(LedgerConfiguration config)
        {
            var services = new ServiceCollection();
            services.AddLogging();
            services.AddSingleton(Options.Create(config));
            services.AddSingleton<LedgerFactory>();
            LedgerFactory.ConfigureLedgerTypes(services);
            return services.BuildServiceProvider();
        }

        public static LedgerConfiguration Config(bool enabled = true) => new LedgerConfiguration
        {
            Enabled = enabled,
            Providers = new List<LedgerProviderConfig> { new LedgerProviderConfig { ComponentId = "prov", Enabled = true, LedgerComponentClassType = LedgerComponentClassType.LedgerEFSqlProvider } },
            Publishers = new List<LedgerPublisherConfig> { new LedgerPublisherConfig { ComponentId = "pub", Enabled = true, ConnectionString = Redis, LedgerComponentClassType = LedgerComponentClassType.LedgerRedisPublisher, LedgerPublisherReliability = LedgerPublisherReliability.Wait } },
            Subscribers = new List<LedgerSubscriberConfig> { new LedgerSubscriberConfig { ComponentId = "sub", Enabled = true, ConnectionString = Redis, LedgerComponentClassType = LedgerComponentClassType.LedgerSubscriberRedis, LedgerSubscriberReliability = LedgerSubscriberReliability.AckOnSuccess } },
            PubSubs = new List<LedgerPubSubConfig> { new LedgerPubSubConfig { ComponentId = "pubsub", Enabled = true, LedgerComponentClassType = LedgerComponentClassType.LedgerCompositePubSub, Publisher = new LedgerPublisherConfig { ComponentId = "pub" }, Subscriber = new LedgerSubscriberConfig { ComponentId = "sub" } } },
            SubProv = new List<LedgerSubProvConfig> { new LedgerSubProvConfig { ComponentId = "subprov", Enabled = true, LedgerComponentClassType = LedgerComponentClassType.LedgerCompositeSubProv, Provider = new LedgerProviderConfig { ComponentId = "prov" }, Subscriber = new LedgerSubscriberConfig { ComponentId = "sub" } } },
        };

        public static SqliteConnection OpenDatabase()
        {
            var connection = new SqliteConnection("DataSource=:memory:");
            connection.Open();
            return connection;
        }
    }

    public class Order : ILedgerEntity
    {
        public long Id { get; set; }
        public string Name { get; set; }

        public string GetEntityId() => Id.ToString();
        public string GetEntityName() => nameof(Order);
        public string SerializeEntityToLedger() => JsonConvert.SerializeObject(this);
    }

    /// <summary>An application context that records its orders in the ledger.</summary>
    public class ShopContext : LedgerDBContext
    {
        public ShopContext(DbContextOptions options, LedgerDBContextExtension extension, string providerId, string publisherId = null)
            : base(options, extension, providerId, publisherId)
        {
        }

        public DbSet<Order> Orders { get; set; }

        public static ShopContext Open(ServiceProvider host, SqliteConnection connection, string publisherId = null)
        {
            var options = new DbContextOptionsBuilder<ShopContext>().UseSqlite(connection).Options;
            var context = new ShopContext(options, host.GetRequiredService<LedgerDBContextExtension>(), "prov", publisherId);
            context.Database.EnsureCreated();
            return context;
        }
    }
}
