using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using Abp.AspNetCore;
using Abp.Authorization;
using Abp.AutoMapper;
using Abp.Configuration.Startup;
using Abp.Modules;
using Castle.MicroKernel.Registration;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.OData.Routing.Controllers;
using Microsoft.Extensions.Options;
using UiPath.DatabaseOperations.DataMigration.Storage;
using UiPath.IdentityServer.Client;
using UiPath.Orchestrator.AiFabric.Configuration;
using UiPath.Orchestrator.AiFabric.Services;
using UiPath.Orchestrator.Analytics;
using UiPath.Orchestrator.Analytics.Core;
using UiPath.Orchestrator.Analytics.EntityFramework.EntityFramework;
using UiPath.Orchestrator.Application;
using UiPath.Orchestrator.Application.Filters;
using UiPath.Orchestrator.Application.Interfaces.Filters;
using UiPath.Orchestrator.Application.Services.Logs;
using UiPath.Orchestrator.AutomationOps.Core;
using UiPath.Orchestrator.AutomationSolutions;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.IdentityServer;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.SecureStores;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.DataAccess.EntityFramework;
using UiPath.Orchestrator.FeatureFlag.LaunchDarkly;
using UiPath.Orchestrator.Logs.Elasticsearch;
using UiPath.Orchestrator.Logs.MongoDb;
using UiPath.Orchestrator.NuGet3.Packages;
using UiPath.Orchestrator.NuGet3.Server;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.PluginBootstrap;
using UiPath.Orchestrator.ResourceCatalog.Client;
using UiPath.Orchestrator.Retention;
using UiPath.Orchestrator.Scheduling;
using UiPath.Orchestrator.Security.Auth.Common.UserMapping;
using UiPath.Orchestrator.Security.IdentityProvider;
using UiPath.Orchestrator.Security.IdentityProvider.Services;
using UiPath.Orchestrator.Telemetry.Abstractions;
using UiPath.Orchestrator.Telemetry.AppInsight;
using UiPath.Orchestrator.TenantMigrations;
using UiPath.Orchestrator.Web.Authorization;
using UiPath.Orchestrator.Web.Common.Authorization;
using UiPath.Orchestrator.Webhooks;
using UiPath.Storage.Client;

namespace UiPath.Orchestrator
{
    /// <summary>
    /// The web program's module: the orchestrator's modules, and what they leave to the host (the web
    /// assemblies' filters and controllers, the OData metadata controller, the cloud robots' feature, the directory user mapper, the application's exception
    /// filter and authorization helper and the service-token check, the identity provider's token service and its mapping, the
    /// plug-in register, the machine learning skills' configuration and services).
    /// </summary>
    [DependsOn(
        typeof(AbpAspNetCoreModule),
        typeof(UiPathCoreModule),
        typeof(UiPathDataModule),
        typeof(UiPathApplicationModule),
        typeof(OrchestratorPackagesModule),
        typeof(NuGet3CoreModule),
        typeof(NuGet3PackagesModule),
        typeof(UiPathWebhooksModule),
        typeof(UiPathAbpQuartzModule),
        typeof(UiPathRetentionModule),
        typeof(AutomationSolutionsModule),
        typeof(TenantMigrationsModule),
        typeof(AutomationOpsModule),
        typeof(UiPathAnalyticsCoreModule),
        typeof(UiPathAnalyticsDataModule),
        typeof(UiPathAnalyticsWebModule),
        typeof(LaunchDarklyFeatureCheckerModule),
        typeof(OrchestratorMongoLogsModule),
        typeof(PluginBootstrapModule))]
    public class OrchestratorWebModule : UiAbpModule
    {
        /// <summary>
        /// The assemblies whose API controllers the program serves (the analytics module registers its own).
        /// </summary>
        public static readonly IReadOnlyList<Assembly> ControllerAssemblies = new[]
        {
            typeof(OrchestratorWebModule).Assembly,
            typeof(UiAuthorizationFilter).Assembly,
            typeof(ITokenService).Assembly,
            typeof(UiPathAnalyticsWebModule).Assembly,
            typeof(ResourceCatalog.TagsManagementService).Assembly,
            typeof(CloudRobots.Controllers.HypervisorController).Assembly,
            typeof(AiFabricConfig).Assembly,
        };

        public override void PreInitialize()
        {
            Configuration.Modules.AbpAutoMapper().Configurators.Add(cfg => cfg.AddProfile<AccessTokenMappingProfile>());
            Configuration.Features.Providers.Add<CloudRobots.CloudRobotsFeatureProvider>();
            Configuration.Modules.AbpWebCommon().WrapResultFilters.Add(new Filters.ODataDontWrapResultFilter());
            // The log dashboard's part has no module: its setting and feature are defined here, where its manager is registered.
            Configuration.Settings.Providers.Add<KibanaSettingProvider>();
            Configuration.Features.Providers.Add<KibanaFeatureProvider>();
        }

        public override void Initialize()
        {
            // The web assemblies' filters and services by the framework's conventions (the analytics
            // module registers its own), and their controllers, which the framework's activator resolves.
            foreach (var assembly in ControllerAssemblies)
            {
                if (assembly != typeof(UiPathAnalyticsWebModule).Assembly)
                {
                    IocManager.RegisterAssemblyByConvention(assembly);
                }

                IocManager.IocContainer.Register(Classes.FromAssembly(assembly).BasedOn<ControllerBase>()
                    .If(type => !IocManager.IsRegistered(type)).LifestyleTransient());
            }

            // The OData library's metadata controller ("odata/$metadata", "odata"), which the program's
            // application parts add.
            IocManager.IocContainer.Register(Component.For<MetadataController>().LifestyleTransient());

            // The directory user mapper of the auth settings' part, which has no module.
            IocManager.RegisterAssemblyByConvention(typeof(DirectoryUserMapper).Assembly);

            // The hypervisor controller's events handler: the stand-in for the hypervisor service.
            IocManager.RegisterAssemblyByConvention(typeof(CloudRobots.Events.HypervisorEventsHandler).Assembly);

            // The log dashboard's manager where the settings name the search server and its dashboard,
            // else the one that answers the integration as off; the resource catalog's client and address;
            // the identity service's API client at the identity service's address.
            var elasticLoggingSettings = ElasticLoggingSettings.FromConfig(SettingsProvider);
            IocManager.IocContainer.Register(
                Component.For<KibanaSettingProvider>().LifestyleTransient(),
                Component.For<KibanaFeatureProvider>().LifestyleTransient(),
                elasticLoggingSettings.KibanaConfigured
                    ? Component.For<IKibanaManager>().ImplementedBy<KibanaManager>().DependsOn(Dependency.OnValue<IOptions<ElasticLoggingSettings>>(elasticLoggingSettings)).LifestyleSingleton()
                    : Component.For<IKibanaManager>().ImplementedBy<NullKibanaManager>().LifestyleSingleton(),
                Component.For<ResourceCatalogServiceApiConfig>().Instance(new ResourceCatalogServiceApiConfig
                {
                    ServiceUrlTemplate = SettingsProvider.Get("ResourceCatalogService.ServiceUrlTemplate"),
                }),
                Component.For<IResourceCatalogServiceClientFactory>().ImplementedBy<ResourceCatalogServiceClientFactory>().LifestyleSingleton(),
                Component.For<IdentityServerClient>().UsingFactoryMethod(kernel => new IdentityServerClient(new IdentityServerApi(
                    new HttpClient(), kernel.Resolve<IOptions<IdentityServerConfiguration>>().Value.Authority, null, true))).LifestyleSingleton());

            IocManager.IocContainer.Register(
                Component.For<IAuthorizationHelper>().ImplementedBy<UiAuthorizationHelper>().Named("UiPath.Orchestrator.AuthorizationHelper").IsDefault().LifestyleTransient(),
                Component.For<IS2SAccessTokenApiAuthorizationHelper>().ImplementedBy<S2SAccessTokenApiAuthorizationHelper>().LifestyleTransient(),
                Component.For<ITokenService>().ImplementedBy<TokenService>().LifestyleTransient(),
                Component.For<IUiApiExceptionFilter>().ImplementedBy<UiApiExceptionFilter>().LifestyleTransient(),
                Component.For<ISecureStoreManager>().ImplementedBy<SecureStoreManager>().LifestyleSingleton(),
                Component.For<IPluginRegister>().ImplementedBy<SecureStorePluginRegister>().LifestyleSingleton(),
                Component.For<AiFabricConfig>().Instance(new AiFabricConfig
                {
                    OrganizationUri = SettingsProvider.GetUri("AiFabric.OrganizationUri"),
                    MLSkillUrl = SettingsProvider.GetUri("AiFabric.MLSkillUrl"),
                    S2SClientId = SettingsProvider.Get("AiFabric.S2SClientId"),
                    S2SClientSecret = SettingsProvider.Get("AiFabric.S2SClientSecret"),
                    UseMockAiFabricClient = SettingsProvider.GetBool("AiFabric.UseMockAiFabricClient"),
                }),
                Component.For<IMLSkillsService>().ImplementedBy<MLSkillsService>().LifestyleTransient());

            // The orchestrator's telemetry provider (the analytics jobs, the governance handler, the
            // ledger's ingester): Application Insights over its default configuration, whose address a
            // deployment gives (APPLICATIONINSIGHTS_CONNECTION_STRING); without one nothing is sent.
            IocManager.IocContainer.Register(
                Component.For<TelemetryClient>().UsingFactoryMethod(() => new TelemetryClient(TelemetryConfiguration.CreateDefault())).LifestyleSingleton(),
                Component.For<ITelemetryProvider>().ImplementedBy<AppInsightProvider>().LifestyleSingleton());

            // The storage of the feeds' packages and of the buckets: the client of the configured
            // storage type ("Storage.Type", the file system when unset) over "Storage.Location".
            IocManager.IocContainer.Register(Component.For<IStorageClient>().UsingFactoryMethod(() => new DefaultStorageHandlerFactory()
                .CreateClient(SettingsProvider.Get("Storage.Type", "FileSystem"), SettingsProvider.Get("Storage.Location"))).LifestyleSingleton());
        }
    }
}
