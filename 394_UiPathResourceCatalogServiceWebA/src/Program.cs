using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using UiPath.ConfigCrypto.Provider;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.Managers;
using UiPath.Platform.Ledger.SubscriberForwarders;
using UiPath.Platform.Ledger.SubscriberForwarders.Partitions;
using UiPath.Platform.Telemetry.Abstractions;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework;
using UiPath.ResourceCatalogService.MessageBus.Forwarder;
using UiPath.ResourceCatalogService.Protocols.EventHub;
using UiPath.ResourceCatalogService.Web.Api.Configuration;
using UiPath.ResourceCatalogService.Web.Api.Extensions;
using UiPath.ResourceCatalogService.Web.Api.Ledger;

namespace UiPath.ResourceCatalogService.Web.Api
{
    /// <summary>
    /// The resource catalog service: folder events from the configured event hub go into the catalog, and the
    /// tag events of the SQL ledger go to the message bus when the forwarder is enabled.
    /// </summary>
    public static class Program
    {
        public static Task Main(string[] args) => CreateHostBuilder(args).Build().RunAsync();

        public static HostApplicationBuilder CreateHostBuilder(string[] args)
        {
            var builder = Host.CreateApplicationBuilder(args);
            var configuration = builder.Configuration;
            var services = builder.Services;

            if (Environment.GetEnvironmentVariable("AzureKeyVaultURL") != null)
            {
                configuration.UseAzureKeyVault("RCS");
            }

            services.AddSingleton(configuration.GetSection(nameof(ResourceCatalogServiceSettings)).Get<ResourceCatalogServiceSettings>() ?? new ResourceCatalogServiceSettings());
            services.AddConfigCrypto(configuration);
            services.AddSingleton<ITelemetryProvider, NullTelemetryProvider>();
            services.AddScoped(_ => new EntitiesDbContext(configuration.GetConnectionString("DefaultConnection")));
            // The folder events come from an event hub only where one is configured (the settings that part 184
            // writes name none).
            if (configuration.GetSection(nameof(EventHubOptions)).Exists())
            {
                services.AddEventHubProtocol(configuration);
            }

            services.Configure<LedgerSubscriberSqlConfiguration>(configuration.GetSection("ForwarderLedgerConfiguration"));
            services.AddSingleton<ILedgerSqlManager, LedgerManagerSql>();
            services.AddSingleton<ILedgerTopicFactory, LedgerTopicFactory>();
            services.AddSingleton<IPartitionKeyStrategy, TenantKeyPartitionStrategy>();
            services.AddSingleton<IMessageBusPublisherFactory, EventHubMessageBusPublisherFactory>();
            services.AddSingleton<ILedgerForwarder, ResourceCatalogMessageBusForwarder>();
            services.AddSingleton<LedgerSqlSubscriberMessageBusForwarderFactory>();
            services.AddSingleton<ILedgerSubscriberForwarder>(sp => sp.GetRequiredService<LedgerSqlSubscriberMessageBusForwarderFactory>().Create());
            services.AddHostedService<EventsForwarderService>();
            return builder;
        }
    }
}
