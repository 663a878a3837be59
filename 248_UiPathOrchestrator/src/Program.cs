using System;
using System.Linq;
using Abp;
using Abp.AspNetCore;
using Abp.AspNetCore.Dependency;
using Abp.AspNetCore.Mvc.Authorization;
using Abp.Dependency;
using Castle.Facilities.Logging;
using Castle.MicroKernel.Registration;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.OData;
using Microsoft.AspNetCore.OData.Routing.Conventions;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.OData.ModelBuilder;
using UiPath.Orchestrator.AiFabric;
using UiPath.Orchestrator.Authorization.DataSyncing.BackgroundWorker;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.Ledger;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.Filters;
using UiPath.Orchestrator.Helpers;
using UiPath.Orchestrator.Monitoring;
using UiPath.Orchestrator.NuGet3.Server;
using UiPath.Orchestrator.NuGet3.Server.BackwardsCompatibility;
using UiPath.Orchestrator.ResourceCatalog;
using UiPath.Orchestrator.Scheduling.Configuration;
using UiPath.Orchestrator.Security.Auth.Common.Configuration;
using UiPath.Orchestrator.Security.IdentityProvider;
using UiPath.Orchestrator.Security.Windows.Authentication;
using UiPath.Orchestrator.Startup;
using UiPath.Orchestrator.Tasks.DataAccess;
using UiPath.Orchestrator.Web.ApplicationInsights;
using UiPath.Orchestrator.Web.Authentication;
using UiPath.Orchestrator.Web.Authorization;
using UiPath.Orchestrator.Web.SignalR.BackwardsCompatibility;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.Managers;
using UiPath.Platform.Ledger.SubscriberForwarders;
using UiPath.Platform.Ledger.SubscriberForwarders.Partitions;
using UiPath.Platform.Ledger.SubscriberForwarders.Sql.EventHub;

namespace UiPath.Orchestrator
{
    /// <summary>
    /// The orchestrator web program: its settings from the program's config file, the framework's
    /// modules (<see cref="OrchestratorWebModule"/>), the authentication schemes, the API controllers
    /// of the web parts with their filters, the OData route, the legacy feed routes, the NuGet v3 feeds
    /// and the robots' long-polling endpoint.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args) => Build(CreateBuilder(args)).Run();

        public static WebApplicationBuilder CreateBuilder(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var configFile = typeof(Program).Assembly.Location + ".config";
            builder.Configuration.AddConfigurations(configFile);
            var settingsProvider = new ConfigurationSettingsProvider(builder.Configuration);
            var services = builder.Services;

            services.AddSingleton<ISettingsProvider>(settingsProvider);
            services.ConfigureSettings();
            services.AddSingleton<IConfigureOptions<SystemOpenIdConnectSettings>, ConfigureSystemOpenIdConnectSettings>();
            services.AddSingleton<IConfigureOptions<IdentityProviderSettings>, ConfigureIdentityProviderSettings>();
            services.ConfigureIISOptions();
            services.AddAuthentication(IdentityConstants.ApplicationScheme).AddIdentityCookies();
            services.ConfigureCookieAuthentication(builder.Environment, settingsProvider);
            if (settingsProvider.WindowsAuthSettingsEnabled())
            {
                services.AddUiPathWindows();
            }

            services.AddAntiforgery();
            services.AddAutomationSolutions();
            services.AddFrontEndHelpers();
            services.AddAspNetSignalRCompatibility();

            // The ledger's forwarders and the resource catalog's ingester run where the ledger is on (the
            // monitoring forwarder with the monitoring module, the actions' with the tasks module; the
            // ingester asks for its own flag as it starts).
            services.AddSingleton<ILedgerTopicFactory, LedgerTopicFactory>();
            if (settingsProvider.LedgerEnabled())
            {
                // Each forwarder is the SQL ledger's subscriber of its component (the component's topics, in
                // the orchestrator's database) sending to the component's event hub (the named options
                // EventHubOptions:<component>), a partition per tenant; the ingester reads the ledger as its
                // own component. Both subscribe batches, which need a batch delivery, in order, and complete
                // what was handled.
                services.AddOptions<LedgerSubscriberSqlConfiguration>().Configure(c => LedgerSubscriber(c, "ResourceCatalogIngester"));
                services.AddSingleton<IPartitionKeyStrategy, TenantKeyPartitionStrategy>();
                services.AddSingleton<IEventHubForwarderClientFactory, EventHubForwarderClientFactory>();
                void AddForwarder<T>(string componentId, Func<ILedgerSubscriberForwarder, Castle.Core.Logging.ILogger, T> worker) where T : class, IHostedService
                {
                    services.Configure<EventHubOptions>(componentId, builder.Configuration.GetSection(nameof(EventHubOptions) + ":" + componentId));
                    services.AddHostedService(sp => worker(
                        new LedgerSqlSubscriberEventHubForwarder(
                            sp.GetRequiredService<ILoggerFactory>(),
                            new LedgerManagerSql(sp.GetRequiredService<ILogger<LedgerManagerSql>>()),
                            sp.GetRequiredService<IOptionsMonitor<EventHubOptions>>(),
                            Options.Create(LedgerSubscriber(new LedgerSubscriberSqlConfiguration(), componentId)),
                            sp.GetRequiredService<ILedgerTopicFactory>(),
                            sp.GetRequiredService<IEventHubForwarderClientFactory>(),
                            sp.GetRequiredService<IPartitionKeyStrategy>()),
                        sp.GetRequiredService<Castle.Core.Logging.ILogger>()));
                }

                LedgerSubscriberSqlConfiguration LedgerSubscriber(LedgerSubscriberSqlConfiguration config, string componentId)
                {
                    config.ComponentId = componentId;
                    config.Enabled = true;
                    config.ConnectionString = settingsProvider.GetConnectionString("Default");
                    config.LedgerSubscriberDeliveryType = LedgerSubscriberDeliveryType.BatchInOrder;
                    config.LedgerSubscriberReliability = LedgerSubscriberReliability.AckOnSuccess;
                    return config;
                }

                services.AddHostedService<ResourceCatalogIngesterService>();
                if (settingsProvider.IsMonitoringModuleEnabled())
                {
                    AddForwarder("Monitoring", (forwarder, logger) => new MonitoringJobsForwarderBackgroundWorker(forwarder, logger));
                }

                if (settingsProvider.IsTasksModuleEnabled())
                {
                    AddForwarder("Action", (forwarder, logger) => new ActionForwarderBackgroudWorker(forwarder, logger));
                }

                AddForwarder("AuthorizationDataSyncing", (forwarder, logger) => new AuthorizationDataSyncingBackgroundWorker(forwarder, logger));
                AddForwarder("ResourceCatalog", (forwarder, logger) => new ResourceCatalogForwarderBackgroundWorker(forwarder, logger));
            }

            var modelBuilder = new ODataConventionModelBuilder();
            new AllConfigurations().Apply(modelBuilder, new ApiVersion(1, 0));
            new CloudRobots.CloudRobotsModelConfiguration().Apply(modelBuilder, new ApiVersion(1, 0));
            var mvc = services.AddControllers()
                .AddOData(options => options.AddRouteComponents("odata", modelBuilder.GetEdmModel())
                    .Select().Expand().Filter().OrderBy().Count().SetMaxTop(null)
                    .Conventions.Add(new FunctionsFirstRoutingConvention()));
            foreach (var assembly in OrchestratorWebModule.ControllerAssemblies)
            {
                mvc.AddApplicationPart(assembly);
            }

            // The framework's conventional interceptors stay: a repository or application service called
            // outside a unit of work (an action with the unit of work disabled) runs in its own.
            services.AddAbpWithoutCreatingServiceProvider<OrchestratorWebModule>(options =>
            {
                options.IocManager.IocContainer.AddFacility<LoggingFacility>(f => f.LogUsing<Castle.Core.Logging.TraceLoggerFactory>());
                // What the modules read as they start: the settings, the log target that robot logs are
                // read back from, and the schedulers' configuration from the program's config file.
                var robotLogsReadTarget = settingsProvider.RobotLogsReadTarget();
                options.IocManager.IocContainer.Register(
                    Component.For<ISettingsProvider>().Instance(settingsProvider),
                    Component.For<Castle.MicroKernel.Resolvers.ILazyComponentLoader>().ImplementedBy<Castle.MicroKernel.Resolvers.LazyOfTComponentLoader>(),
                    Component.For<LogReaderConfiguration>().Instance(new LogReaderConfiguration
                    {
                        ReadTarget = robotLogsReadTarget == null ? null : NLog.LogManager.Configuration?.FindTargetByName(robotLogsReadTarget),
                    }),
                    Component.For<IUiPathAbpQuartzConfiguration>().Instance(new FileAbpQuartzConfiguration(settingsProvider, configFile)));
                options.AddTelemetryInstrumentationFacility();
            }, removeConventionalInterceptors: false);
            builder.Host.UseCastleWindsor(IocManager.Instance.IocContainer);

            // The orchestrator's authentication and authorization filters take the framework's place
            // (they answer the actions' authorization attributes, which no middleware reads); failed API
            // calls are answered by the application's exception filter.
            services.Configure<RouteOptions>(options => options.SuppressCheckForUnhandledSecurityMetadata = true);
            services.PostConfigure<MvcOptions>(options =>
            {
                var frameworkAuthorization = options.Filters.OfType<ServiceFilterAttribute>().First(f => f.ServiceType == typeof(AbpAuthorizationFilter));
                var index = options.Filters.IndexOf(frameworkAuthorization);
                options.Filters[index] = new ServiceFilterAttribute(typeof(UiAuthorizationFilter));
                options.Filters.Insert(index, new ServiceFilterAttribute(typeof(UiApiAuthenticationFilter)));
                options.Filters.AddService<ApiExceptionFilter>(order: 1);
            });
            return builder;
        }

        public static WebApplication Build(WebApplicationBuilder builder)
        {
            var app = builder.Build();
            app.UseAbp();
            app.UseRouting();
            app.UseAuthentication();
            app.UseAspNetSignalRCompatibility();
            app.MapControllers();
            app.ConfigureOData();
            app.MapNuGet2Server();
            app.MapNuGet3Server();
            return app;
        }

        /// <summary>
        /// The served OData routes an action by the first convention that takes it, and a bound
        /// function such as MLSkillVersions' "GetMLSkillVersions" reads as an entity-set action too:
        /// the bound functions are tried first, as the per-request routing of the older OData did.
        /// </summary>
        internal sealed class FunctionsFirstRoutingConvention : FunctionRoutingConvention
        {
            public override int Order => 0;
        }
    }
}
