/*
 * Registers the tenant migration components: a scheduler whose background tasks are stored in the
 * TestManagementHub database, transient provider, service, version and validator types, a factory
 * for the migration database context, and the AutoMapper profile.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.Scheduler.AspNetCore.Extensions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.TenantMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TenantMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TenantMigration.BackgroundTasks;
using UiPath.TestManagementHub.TenantMigration.Services;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.TestManagement.Services.Impl;
using UiPath.TestManagementHub.WebApiCommon.Extensions;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.TenantMigration.Persistence;

namespace UiPath.TestManagementHub.TenantMigration
{
    public static class TenantMigrationServiceProviderSetup
    {
        /// <summary>
        /// The scheduler is registered first; the provider also requires ITenantInfoService,
        /// ITenantProvisioningService and ITmhBusinessTelemetry, which this method does not add and
        /// which must already be in the container.
        /// </summary>
        public static void AddTenantMigrationServices(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddTenantMigrationScheduler(configuration);
            services
                .AddTransient<ITenantMigrationProvider, TenantMigrationProvider>()
                .AddTransient<ITenantMigrationService, TenantMigrationService>()
                .AddTransient<IDbVersionService, DbVersionService>()
                .AddTransient<ITenantMigrationValidator, TenantMigrationValidator>();
        }

        public static IServiceCollection AddDbContext(this IServiceCollection services, DbContextOptions dbContextOptions)
        {
            // Each resolution builds a new context from the shared options and the
            // IContextPropertiesProvider, which must be registered or resolution throws.
            return services.AddTransient(s =>
            {
                var contextProvider = s.GetRequiredService<IContextPropertiesProvider>();
                return new TenantMigrationDbContext(contextProvider, dbContextOptions);
            });
        }

        /// <summary>
        /// Not an extension method; it is meant to be passed the mapper configuration expression
        /// while AutoMapper is being configured.
        /// </summary>
        public static void AddMappingProfiles(AutoMapper.IMapperConfigurationExpression mc)
        {
            mc.AddProfile<Mapping.TenantMigrationProfile>();
        }

        /// <summary>
        /// Background tasks are stored in the "BackgroundTasks" table of the "tenantmigrate" schema
        /// of the TestManagementHub database.
        /// </summary>
        private static IServiceCollection AddTenantMigrationScheduler(this IServiceCollection services, IConfiguration configuration)
        {
            // The connection string comes from the bound DatabaseConfiguration.
            var dbOptions = configuration.GetConfig<DatabaseConfiguration>();

            services.AddScheduler((scheduler) =>
            {
                scheduler.AddTaskService<TenantMigrationBackgroundTask>(
                    connectionString: dbOptions.ConnectionStrings.TestManagementHub,
                    dbTable: "BackgroundTasks",
                    dbSchema: "tenantmigrate"
                );
                // This handler type is the one TenantMigrationProvider enqueues maintenance work
                // for, so removing it would leave those tasks without a handler.
                scheduler.AddTaskHandler<TenantMigrationMaintenanceBackgroundTaskHandler>();
            });
            return services;
        }
    }
}
