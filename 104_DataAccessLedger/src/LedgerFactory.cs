/*
 * Turns component IDs from the bound ledger configuration into ready-to-use publishers,
 * subscribers, providers and composite pub/sub and sub/prov objects. The two static Configure
 * methods register the ledger types and the SQL Server database context and each build a service
 * provider into one static field, which every factory instance then resolves from. Each GetNew
 * method looks up its component by ID, resolves a fresh instance from that provider, copies the
 * configured settings onto it and returns it. The composite builders call the simpler builders for
 * their parts. Any method returns null when the ledger is disabled or the ID or class type does
 * not match.
 */
using System.Linq;
using System.Reflection;
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Config;
using DataAccess.Ledger.Interfaces;
using DataAccess.Ledger.Managers;
using DataAccess.Ledger.PubSub;
using DataAccess.Ledger.Provider;
using DataAccess.Ledger.Publishers;
using DataAccess.Ledger.Subscribers;
using DataAccess.Ledger.SubProv;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using StackExchange.Redis;

namespace DataAccess.Ledger
{
    /// <summary>
    /// Factory whose instance methods depend on the static provider having been built by one of the
    /// Configure methods beforehand.
    /// </summary>
    public class LedgerFactory
    {
        #region Data

        private readonly ILogger _logger;
        /// <summary>
        /// Passed to EF Core as the migrations history table name, placed in the schema read from
        /// the LedgerConfiguration section.
        /// </summary>
        private const string MigrationTable = "__EFMigrationsHistory";
        /// <summary>
        /// Static, so it is shared by all factory instances and replaced by whichever Configure
        /// call runs last. It must contain the ConfigureLedgerTypes registrations, or GetService
        /// returns null and the property assignments that follow throw.
        /// </summary>
        private static ServiceProvider _serviceProvider;
        #endregion
        #region Constructors
        /// <summary>
        /// Config takes the bound options value once, at construction.
        /// </summary>
        public LedgerFactory(ILogger<LedgerFactory> logger, IOptions<LedgerConfiguration> config)
        {
            _logger = logger;
            Config = config.Value;
        }
        #endregion

        #region Properties
        public LedgerConfiguration Config { get; set; }
        #endregion

        #region Helpers
        /// <summary>
        /// A null Config counts as disabled, so every GetNew method then returns null rather than
        /// throwing.
        /// </summary>
        public bool IsEnabled()
        {
            if (Config == null)
                return false;
            return Config.Enabled;
        }
        
        /// <summary>
        /// Transient registrations mean each GetService call in the factory methods yields a new
        /// object, so every returned component carries only its own copied settings.
        /// </summary>
        public static void ConfigureLedgerTypes(IServiceCollection services)
        {
            services.AddTransient<LedgerSubscriberSql>();
            services.AddTransient<LedgerSubscriberRedis>();
            services.AddTransient<LedgerRedisPublisher>();
            services.AddTransient<LedgerEFSqlProvider>();
            services.AddTransient<ILedgerRedisManager, LedgerManagerRedis>();
            services.AddTransient<ILedgerSqlManager, LedgerManagerSql>();
            services.AddTransient<LedgerPubSub>();
            services.AddTransient<LedgerSubProv>();

            services.AddTransient<DataAccess.Ledger.Core.Common.LedgerDBContextExtension>();
            // Builds a provider from the collection as it stands now, so only registrations made
            // before this call are visible to the factory.
            _serviceProvider = services.BuildServiceProvider();
        }
        public static void ConfigureLedgerDatabase(IServiceCollection services, IConfiguration config, string connectionString)
        {
            // Migrations are looked up in the assembly that holds LedgerDBContext, found by name
            // at run time.
            var migrationsAssembly = typeof(LedgerDBContext).GetTypeInfo().Assembly.GetName().Name;
            var ledgerConfig = new LedgerConfiguration();
            // The section is bound here only to get Schema for the history table; instance
            // factories read their settings through IOptions.
            config.GetSection("LedgerConfiguration").Bind(ledgerConfig);
            services.AddDbContext<LedgerDBContext>(builder =>
                builder.UseSqlServer(
                    connectionString,
                    b => b.MigrationsAssembly(migrationsAssembly)
                    .MigrationsHistoryTable(MigrationTable, ledgerConfig.Schema))
                    .ReplaceService<IMigrationsAssembly, Core.Common.LedgerDbSchemaAwareMigrationAssembly>()
                    // The snapshot carries no indexes, so the model always differs from it; that
                    // must not stop Migrate below.
                    .ConfigureWarnings(w => w.Ignore(Microsoft.EntityFrameworkCore.Diagnostics.RelationalEventId.PendingModelChangesWarning))
                    );
            // Building, resolving and migrating during service setup means the database must be
            // reachable when this method runs, and any migration failure surfaces here.
            _serviceProvider = services.BuildServiceProvider();
            var pdb = _serviceProvider.GetRequiredService<LedgerDBContext>();
            var tst = pdb.Database.GetService<Microsoft.EntityFrameworkCore.Storage.IRelationalDatabaseCreator>().Exists();
            // Applies pending migrations synchronously, creating the database if needed.
            pdb.Database.Migrate();
        }
        #endregion

        #region Factory Infrastructure
        public ILedgerPublisher GetNewLedgerPublisher(string publisherId)
        {
            if (!IsEnabled())
                return null;
            // A null Publishers list yields null through the ?. operator. With duplicate IDs, the
            // first match wins.
            var component=Config.Publishers?.Where(x => x.ComponentId == publisherId).FirstOrDefault();
            if (component == null)
                return null;
            // Only the Redis publisher class type is built. Any other class type in a matching
            // entry gives null.
            if (component.LedgerComponentClassType == LedgerComponentClassType.LedgerRedisPublisher)
            {
                var publisher = _serviceProvider.GetService<LedgerRedisPublisher>();

                // Copies each configured setting onto the new instance, so the publisher reflects
                // configuration at this call, not later changes.
                publisher.Enabled = component.Enabled;
                publisher.ComponentId = component.ComponentId;
                publisher.ConnectionString = component.ConnectionString;
                publisher.LedgerComponentClassType = component.LedgerComponentClassType;
                publisher.LedgerPublisherReliability = component.LedgerPublisherReliability;
                publisher.EstablishNewConnection = component.EstablishNewConnection;                
                return publisher;
            }
            return null;
        }
        public ILedgerSubscriber GetNewLedgerSubscriber(string subscriberId)
        {
            if (!IsEnabled())
                return null;
            // Same lookup rule as for publishers: null list or unknown ID returns null, and the
            // first duplicate wins.
            var component = Config.Subscribers?.Where(x => x.ComponentId == subscriberId).FirstOrDefault();
            if (component == null)
                return null;

            // Stays null for any class type other than the SQL or Redis subscriber, which leads to
            // the null return below.
            ILedgerSubscriber subscriber = null;
            if (component.LedgerComponentClassType == LedgerComponentClassType.LedgerSubscriberSql)
            {
                subscriber = _serviceProvider.GetService<LedgerSubscriberSql>();                
            }
            else if (component.LedgerComponentClassType == LedgerComponentClassType.LedgerSubscriberRedis)
            {
                subscriber = _serviceProvider.GetService<LedgerSubscriberRedis>();
            }
            if (subscriber != null)
            {
                subscriber.Enabled = component.Enabled;
                subscriber.ComponentId = component.ComponentId;
                subscriber.ConnectionString = component.ConnectionString;
                subscriber.LedgerComponentClassType = component.LedgerComponentClassType;
                subscriber.LedgerSubscriberDeliveryType = component.LedgerSubscriberDeliveryType;
                subscriber.LedgerSubscriberReliability = component.LedgerSubscriberReliability;
                // Context and delivery type are copied only for subscribers. Publishers and
                // providers have no such settings.
                subscriber.Context = component.Context;
                subscriber.EstablishNewConnection = component.EstablishNewConnection;
                return subscriber;
            }
            return null;
        }
        public ILedgerProvider GetNewLedgerProvider(string providerId)
        {
            if (!IsEnabled())
                return null;
            var component = Config.Providers?.Where(x => x.ComponentId == providerId).FirstOrDefault();
            if (component == null)
                return null;
            // Only the EF SQL provider class type is built, and it receives just the four common
            // settings.
            if (component.LedgerComponentClassType == LedgerComponentClassType.LedgerEFSqlProvider)
            {
                var provider = _serviceProvider.GetService<LedgerEFSqlProvider>();
                provider.Enabled = component.Enabled;
                provider.ComponentId = component.ComponentId;
                provider.ConnectionString = component.ConnectionString;
                provider.LedgerComponentClassType = component.LedgerComponentClassType;
                return provider;
            }
            return null;
        }
        public ILedgerPubSub GetNewLedgerPubSub(string pubSubId)
        {
            if (!IsEnabled())
                return null;
            var component = Config.PubSubs?.Where(x => x.ComponentId == pubSubId).FirstOrDefault();
            if (component == null)
                return null;
            // The instance is resolved before the class type is checked, so a non-composite entry
            // still creates one that is discarded when null is returned.
            var pubSub = _serviceProvider.GetService<LedgerPubSub>();
            if (component.LedgerComponentClassType == LedgerComponentClassType.LedgerCompositePubSub)
            {
                pubSub.Enabled= component.Enabled ;
                pubSub.ComponentId=component.ComponentId ;
                pubSub.LedgerComponentClassType =component.LedgerComponentClassType;
                // component.Publisher and Subscriber must be non-null here. Each part goes through
                // its own builder and may come back null if disabled in spirit or unknown, and it
                // is stored as is.
                pubSub.Publisher = GetNewLedgerPublisher(component.Publisher.ComponentId);
                pubSub.Subscriber = GetNewLedgerSubscriber(component.Subscriber.ComponentId);
                return pubSub;
            }
            return null;
        }
        public ILedgerSubProv GetNewLedgerSubProv(string subProvId)
        {
            if (!IsEnabled())
                return null;
            var component = Config.SubProv?.Where(x => x.ComponentId == subProvId).FirstOrDefault(); ;
            if (component == null)
                return null;
            // Resolved before the type check, as in GetNewLedgerPubSub.
            var subProv = _serviceProvider.GetService<LedgerSubProv>();
            if (component.LedgerComponentClassType == LedgerComponentClassType.LedgerCompositeSubProv)
            {
                subProv.Enabled = component.Enabled;
                subProv.ComponentId = component.ComponentId;
                subProv.LedgerComponentClassType = component.LedgerComponentClassType;
                // Provider and Subscriber entries must be present. The parts are rebuilt on every
                // call, so two composites never share a provider or subscriber instance.
                subProv.Provider = GetNewLedgerProvider(component.Provider.ComponentId);
                subProv.Subscriber = GetNewLedgerSubscriber(component.Subscriber.ComponentId);
                return subProv;
            }
            return null;
        }
        #endregion

    }
}
