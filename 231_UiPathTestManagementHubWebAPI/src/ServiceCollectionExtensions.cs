/*
 * Wires the web API into the dependency injection container at startup. It registers MVC
 * controllers from several feature assemblies, with Newtonsoft JSON settings, a DateTime model
 * binder, two action filters and FluentValidation validators. It then delegates to each feature's
 * setup class for domain services, AutoMapper profiles, EF Core contexts and configuration
 * binding, and adds Event Hub messaging factories and database migration services. Two objects are
 * built once here and shared: one frozen set of EF Core options passed to every feature's
 * contexts, and one AutoMapper instance registered as a singleton.
 */
using AutoMapper;
using FluentValidation.AspNetCore;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.NewtonsoftJson;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using UiPath.Platform.Rbac;
using UiPath.TestManagementHub.AISolutions;
using UiPath.TestManagementHub.Attachment;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Mapping;
using UiPath.TestManagementHub.Common.Security;
using UiPath.TestManagementHub.Configuration;
using UiPath.TestManagementHub.Heatmap;
using UiPath.TestManagementHub.Messaging.Abstractions;
using UiPath.TestManagementHub.Notification;
using UiPath.TestManagementHub.Operations;
using UiPath.TestManagementHub.Orchestrator;
using UiPath.TestManagementHub.OrchestratorEventHubMessaging;
using UiPath.TestManagementHub.OrchestratorEventHubMessaging.Services;
using UiPath.TestManagementHub.Platform;
using UiPath.TestManagementHub.ProjectMigration;
using UiPath.TestManagementHub.Reporting;
using UiPath.TestManagementHub.Sap.ImpactAnalysis;
using UiPath.TestManagementHub.Search;
using UiPath.TestManagementHub.SignalR;
using UiPath.TestManagementHub.Studio;
using UiPath.TestManagementHub.TenantDecommission;
using UiPath.TestManagementHub.TenantMigration;
using UiPath.TestManagementHub.TestManagement;
using UiPath.TestManagementHub.TestManagement.JsonConverters;
using UiPath.TestManagementHub.UserManagement;
using UiPath.TestManagementHub.WebAPI.Middleware.Validation;
using UiPath.TestManagementHub.WebAPI.Plugins;
using UiPath.TestManagementHub.WebApiCommon.DataProtection;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Filters;

namespace UiPath.TestManagementHub.WebAPI
{
    /// <summary>
    /// Static class of IServiceCollection extension methods, so the host can call each group of
    /// registrations as services.AddX(...).
    /// </summary>
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Only controllers in the listed assemblies are routed, and each feature type serves only
        /// to locate its assembly. In AddMvcOptions the DateTime binder provider is inserted at
        /// index 0 because MVC uses the first provider that returns a binder, so it takes
        /// precedence over the built-in ones for the types it handles.
        /// </summary>
        public static void AddTmControllers(this IServiceCollection services)
        {
            // Explicit add application parts is required for XUnit self-hosted tests
            services.AddControllers()
                    .AddApplicationPart(typeof(AttachmentServiceProviderSetup).Assembly)
                    .AddApplicationPart(typeof(ConfigurationServiceProviderSetup).Assembly)
                    .AddApplicationPart(typeof(OperationsServiceProviderSetup).Assembly)
                    .AddApplicationPart(typeof(OrchestratorServiceProviderSetup).Assembly)
                    .AddApplicationPart(typeof(TestManagementServiceProviderSetup).Assembly)
                    .AddApplicationPart(typeof(SearchServiceProviderSetup).Assembly)
                    .AddApplicationPart(typeof(UserManagementServiceProviderSetup).Assembly)
                    .AddApplicationPart(typeof(ReportingServiceProviderSetup).Assembly)
                    .AddApplicationPart(typeof(HeatmapServiceProviderSetup).Assembly)
                    .AddApplicationPart(typeof(AISolutionsServiceProviderSetup).Assembly)
                    .AddNewtonsoftJson(opt =>
                    {
                        // One naming strategy is shared by property names and enum strings, so a
                        // property TestCaseId is written as "testCaseId" and an enum member
                        // InProgress as "inProgress".
                        var camelCaseStrategy = new CamelCaseNamingStrategy();

                        // When serialization reaches an object already on the current path, for
                        // example an entity whose navigation property points back to its parent,
                        // the looping reference is left out instead of raising a serialization
                        // exception.
                        opt.SerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
                        // Without this resolver, JSON property names would keep their C# casing.
                        opt.SerializerSettings.ContractResolver = new DefaultContractResolver { NamingStrategy = camelCaseStrategy };
                        // Enums are read and written as camel-cased names rather than integers, so
                        // clients must send "inProgress", not its numeric value.
                        opt.SerializerSettings.Converters.Add(new StringEnumConverter { NamingStrategy = camelCaseStrategy });
                        // Newtonsoft uses the first converter in this list whose CanConvert
                        // accepts a type, so converter order matters when two could handle the
                        // same type.
                        opt.SerializerSettings.Converters.Add(new TrimInputValueConverter());
                        
                        // DateTime values are converted to UTC on read and write, so a local time
                        // is shifted to UTC and written with a Z suffix.
                        opt.SerializerSettings.DateTimeZoneHandling = DateTimeZoneHandling.Utc;
                        // Date-like strings in untyped JSON (object or JToken) stay strings
                        // instead of becoming DateTime; properties typed as DateTime are still
                        // parsed.
                        opt.SerializerSettings.DateParseHandling = DateParseHandling.None;
                    })
                    .ConfigureApiBehaviorOptions(options =>
                    {
                        //we are using fluent for validation in controllers
                        //The invalid model state already handled by our fluent validation (for controllers)
                        options.SuppressModelStateInvalidFilter = true;
                    })
                    .AddMvcOptions(opt =>
                    {
                        // Insert the custom provider at the beginning of the list
                        opt.ModelBinderProviders.Insert(0, new DateTimeModelBinderProvider());
                        // Because SuppressModelStateInvalidFilter is set, invalid model state does
                        // not produce an automatic 400, so any rejection has to come from a filter
                        // or an explicit validator call. Global filters of the same scope and
                        // order run in the order added, so this one runs before MaintenanceFilter.
                        opt.Filters.Add<InputValidationActionFilter>();
                        // `MaintenanceFilter` must be below any other `ActionFilter` that changes the execution route (e.g. redirect/authorization)
                        opt.Filters.Add<MaintenanceFilter>();
                    })
                    .AddFluentValidation(fvc =>
                    {   
                        // With automatic validation off, the registered validators take part only
                        // where code resolves and calls them.
                        fvc.AutomaticValidationEnabled = false; // validate by explicit call
                        // The whole assembly containing the given type is scanned for validator
                        // classes; the type itself is only an anchor.
                        fvc.RegisterValidatorsFromAssemblyContaining(typeof(AttachmentServiceProviderSetup));
                        fvc.RegisterValidatorsFromAssemblyContaining(typeof(ConfigurationServiceProviderSetup));
                        fvc.RegisterValidatorsFromAssemblyContaining(typeof(OperationsServiceProviderSetup));
                        fvc.RegisterValidatorsFromAssemblyContaining(typeof(OrchestratorServiceProviderSetup));
                        fvc.RegisterValidatorsFromAssemblyContaining(typeof(TestManagementServiceProviderSetup));
                        fvc.RegisterValidatorsFromAssemblyContaining(typeof(SearchServiceProviderSetup));
                        fvc.RegisterValidatorsFromAssemblyContaining(typeof(UserManagementServiceProviderSetup));
                        // Validators are scanned from eight assemblies; a new feature's validators
                        // are found only if its assembly is added here.
                        fvc.RegisterValidatorsFromAssemblyContaining(typeof(HeatmapServiceProviderSetup));
                    });
        }

        /// <summary>
        /// Each feature's setup adds its own registrations in this sequence. If two setups register
        /// the same service type, resolving a single instance returns the one registered last, so
        /// moving a call can change which implementation is used.
        /// </summary>
        public static void AddDomainServices(this IServiceCollection services, IConfiguration configuration)
        {
            AttachmentServiceProviderSetup.AddAttachments(services, configuration);
            OperationsServiceProviderSetup.AddOperations(services);
            ConfigurationServiceProviderSetup.AddConfiguration(services);
            OrchestratorServiceProviderSetup.AddOrchestrator(services, configuration);
            ReportingServiceProviderSetup.AddReporting(services, configuration);
            SearchServiceProviderSetup.AddSearch(services, configuration);
            TestManagementServiceProviderSetup.AddTestManagement(services, configuration);
            UserManagementServiceProviderSetup.AddUserManagement(services, configuration);
            NotificationServiceProviderSetup.AddNotifications(services, configuration);
            PlatformProviderSetup.AddPlatform(services, configuration);
            SapImpactAnalysisServiceProviderSetup.AddImpactAnalysis(services);
            RbacServiceSetup.AddRbacServices(services);
            ProjectMigrationServiceProviderSetup.AddProjectMigration(services, configuration);
            StudioServiceProviderSetup.AddStudio(services);
            SignalRSetup.AddSignalRServices(services);
            TenantDecommissionServiceProviderSetup.AddTenantDecommissionServices(services, configuration);
            HeatmapServiceProviderSetup.AddHeatmap(services);
            AISolutionsServiceProviderSetup.AddAISolutions(services, configuration);
            TenantMigrationServiceProviderSetup.AddTenantMigrationServices(services, configuration);
        }

        /// <summary>
        /// All profiles are built into one MapperConfiguration: the base profile first, then
        /// mappers from the plugin manager, then each feature's profiles.
        /// </summary>
        public static void AddAutoMapper(this IServiceCollection services)
        {
            // Initialize the mapper
            var config = new MapperConfiguration(mc =>
            {
                //base
                mc.AddProfile<BaseProfile>();
                
                // plugins
                PluginManager.GetInstance().LoadMappers(mc);

                //domain
                AttachmentServiceProviderSetup.AddMappingProfiles(mc);
                // Each feature contributes its own profiles to the shared configuration; a feature
                // left out here has no maps, and mapping its types fails when the mapper is used.
                ConfigurationServiceProviderSetup.AddMappingProfiles(mc);
                OperationsServiceProviderSetup.AddMappingProfiles(mc);
                OrchestratorServiceProviderSetup.AddMappingProfiles(mc);
                ReportingServiceProviderSetup.AddMappingProfiles(mc);
                SearchServiceProviderSetup.AddMappingProfiles(mc);
                TestManagementServiceProviderSetup.AddMappingProfiles(mc);
                UserManagementServiceProviderSetup.AddMappingProfiles(mc);
                RbacServiceSetup.AddMappingProfiles(mc);
                NotificationServiceProviderSetup.AddMappingProfiles(mc);
                ProjectMigrationServiceProviderSetup.AddMappingProfiles(mc);
                StudioServiceProviderSetup.AddMappingProfiles(mc);
                TenantDecommissionServiceProviderSetup.AddMappingProfiles(mc);
                HeatmapServiceProviderSetup.AddMappingProfiles(mc);
                AISolutionsServiceProviderSetup.AddMappingProfiles(mc);
                TenantMigrationServiceProviderSetup.AddMappingProfiles(mc);
            });

            // Only the mapper is registered, not the configuration; code that needs the
            // configuration can reach it through the mapper's ConfigurationProvider.
            var mapper = config.CreateMapper();

            // CreateMapper returns IMapper, so the generic argument is inferred as IMapper and
            // this single instance is served for the whole application lifetime.
            services.AddSingleton(mapper);
        }

        /// <summary>
        /// A non-generic DbContextOptionsBuilder is used so that the resulting DbContextOptions
        /// instance can be handed to different context types.
        /// </summary>
        public static void AddDatabaseContexts(this IServiceCollection services, string connectionString)
        {
            var dbOptions = new DbContextOptionsBuilder();
            // The connection string is rewritten before use, and the rewritten value, not the
            // argument, is what every context connects with.
            connectionString = ConnectionStringHelper.HandleEncryptOptionForConnectionString(connectionString);

            // update DbContext OnConfiguring() if updating the following
            dbOptions.UseSqlServer(connectionString).UseLazyLoadingProxies();

            // The same options object, with the SQL Server provider and lazy-loading proxies, goes
            // to every feature below, so all their contexts share one connection string and
            // provider setup.
            var dbContextOptions = dbOptions.Options;
            // Freezing makes the shared options read-only, so no feature setup can change the
            // configuration that every other context receives.
            dbContextOptions.Freeze();
            AttachmentServiceProviderSetup.AddDbContext(services, dbContextOptions);
            OperationsServiceProviderSetup.AddDbContext(services, dbContextOptions);
            OrchestratorServiceProviderSetup.AddDbContext(services, dbContextOptions);
            ReportingServiceProviderSetup.AddDbContext(services, dbContextOptions);
            SearchServiceProviderSetup.AddDbContext(services, dbContextOptions);
            TestManagementServiceProviderSetup.AddDbContext(services, dbContextOptions);
            UserManagementServiceProviderSetup.AddDbContext(services, dbContextOptions);
            // Data protection gets its context from the same options as the domain features, so
            // its data sits in the same database.
            DataProtectionExtensions.AddDbContext(services, dbContextOptions);
            RbacServiceSetup.AddDbContext(services, dbContextOptions);
            ProjectMigrationServiceProviderSetup.AddDbContext(services, dbContextOptions);
            TenantDecommissionServiceProviderSetup.AddDbContext(services, dbContextOptions);
            HeatmapServiceProviderSetup.AddDbContext(services, dbContextOptions);
            AISolutionsServiceProviderSetup.AddDbContext(services, dbContextOptions);
            TenantMigrationServiceProviderSetup.AddDbContext(services, dbContextOptions);
        }

        /// <summary>
        /// Each factory is a singleton, so one instance per type is created for the application
        /// lifetime and shared by all consumers.
        /// </summary>
        public static void AddEventHubMessaging(this IServiceCollection services)
        {
            services.AddSingleton<IListenerFactory, EventHubListenerFactory>();
            services.AddSingleton<ICheckpointStoreFactory, CheckpointStoreFactory>();
            services.AddSingleton<IEventProcessorClientFactory, TmhEventProcessorClientFactory>();
        }
        
        public static void AddServiceConfigurations(this IServiceCollection services, IConfiguration configuration)
        {
            // The search, attachments and heatmap features bind their own settings through their
            // setup classes; the rest are bound directly below.
            SearchServiceProviderSetup.AddSearchConfig(services, configuration);
            AttachmentServiceProviderSetup.AddAttachmentsConfig(services, configuration);
            HeatmapServiceProviderSetup.AddHeatmapConfig(services, configuration);

            // Common Configurations
            services.AddConfig<BasicConfiguration>(configuration);
            // An IValidateOptions registration runs when the options instance for that type is
            // first built; if it fails, an OptionsValidationException is thrown at that point. All
            // validators registered for the same type run.
            services.AddSingleton<IValidateOptions<BasicConfiguration>, BasicConfigurationValidator>();
            services.AddConfig<SwaggerDocConfiguration>(configuration);
            services.AddConfig<SecurityConfiguration>(configuration);
            services.AddConfig<IdentityServerConfiguration>(configuration);
            services.AddConfig<UserConfiguration>(configuration);
            // SecurityConfiguration gets a validator in the same way, while most other sections in
            // this method are bound without one.
            services.AddSingleton<IValidateOptions<SecurityConfiguration>, SecurityConfigurationValidator>();

            // The orchestrator's settings are bound by its own setup class, between the common and
            // platform groups.
            OrchestratorServiceProviderSetup.AddOrchestratorConfig(services, configuration);

            services.AddConfig<PlatformConfiguration>(configuration);
            services.AddConfig<LaunchDarklyConfiguration>(configuration);
            services.AddConfig<FeatureFlagsConfiguration>(configuration);
            services.AddConfig<DatabaseConfiguration>(configuration);
            // PlatformConfiguration is validated like the basic and security sections; its
            // validator runs when the options are first resolved, not during this registration.
            services.AddSingleton<IValidateOptions<PlatformConfiguration>, PlatformConfigurationValidator>();

            services.AddConfig<ChangeImpactAnalysisConfiguration>(configuration);
            services.AddConfig<ApplicationConfiguration>(configuration);
            services.AddConfig<JiraCloudConfiguration>(configuration);
            services.AddConfig<XrayConfiguration>(configuration);
            services.AddConfig<ProjectMigrationConfiguration>(configuration);
            services.AddConfig<IntegrationTestUsersConfiguration>(configuration);
            services.AddConfig<TenantDecommissionConfiguration>(configuration);

            services.AddConfig<LlmGatewayConfiguration>(configuration);
            services.AddConfig<LlmAzureOpenAIConfiguration>(configuration);
            services.AddConfig<TenantMigrationConfiguration>(configuration);
            services.AddConfig<AISolutionsConfiguration>(configuration);
            services.AddConfig<InsightsConfiguration>(configuration);
            services.AddConfig<ScheduleConfiguration>(configuration);
            services.AddConfig<EntityCleanupConfiguration>(configuration);
        }

        /// <summary>
        /// A Migrator is built directly from the connection string and tags, then adds its own
        /// services using migrationSettings. The connection string is passed as given; no rewrite
        /// step runs here, unlike in AddDatabaseContexts.
        /// </summary>
        public static void AddMigrationServices(this IServiceCollection services, string connectionString, string[] tags, MigrationSettings migrationSettings)
        {
            var migrationRunner = new Migrator(connectionString, tags);
            migrationRunner.AddMigrationServices(services, migrationSettings);

            // Transient registration creates a new initializer and a new utilities instance on
            // every resolution, so neither holds state between callers.
            services.AddTransient<IDatabaseInitializer, DatabaseInitializer>();
            services.AddTransient<IDatabaseUtils, DatabaseUtils>();
        }
    }
}
