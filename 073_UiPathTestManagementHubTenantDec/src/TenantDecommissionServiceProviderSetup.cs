/*
 * Registers the tenant decommission module with dependency injection.
 * AddTenantDecommissionServices is the main entry point. It sets up the scheduler-backed
 * background task first, using a connection string read from configuration. It then registers
 * transient job and log services, SQL helpers, the delete processors, a generic utilities type and
 * an event handler. Separate helpers add a DbContext factory that builds a context from supplied
 * options and add the AutoMapper profile to a mapper configuration.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.AspNetCore.Extensions;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Services.Impl;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Interfaces;
using UiPath.TestManagementHub.TenantDecommission.BackgroundTasks;
using UiPath.TestManagementHub.TenantDecommission.DeleteProcessors;
using UiPath.TestManagementHub.TenantDecommission.Handlers;
using UiPath.TestManagementHub.TenantDecommission.Mappings;
using UiPath.TestManagementHub.TenantDecommission.Persistence;
using UiPath.TestManagementHub.TenantDecommission.Services;
using UiPath.TestManagementHub.WebApiCommon.Extensions;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.WebApiCommon.Service.Impl;

namespace UiPath.TestManagementHub.TenantDecommission
{
    public static class TenantDecommissionServiceProviderSetup
    {
        public static void AddTenantDecommissionServices(this IServiceCollection services, IConfiguration configuration)
        {
            // Add scheduler services
            services.AddTenantDecommissionScheduler(configuration);

            //service
            services.AddTransient<ITenantDecommissionJobService, TenantDecommissionJobService>();

            services.AddTransient<ITenantDecommissionLogService, TenantDecommissionLogService>();
            services.AddTransient<ITablesComposer, TablesComposer>();
            services.AddTransient<ISqlHelper<int>, SqlHelper<int>>();

            // Each processor is registered against the interface closed over its own type, so a
            // consumer asks for one specific processor by type instead of receiving a list of
            // implementations.
            services.AddTransient<ITenantDecommissionProcessor<DeleteTenantEntryProcessor>, DeleteTenantEntryProcessor>();
            services.AddTransient<ITenantDecommissionProcessor<DeleteTenantDataProcessor>, DeleteTenantDataProcessor>();
            services.AddTransient<ITenantDecommissionProcessor<DeleteTenantStorageProcessor>, DeleteTenantStorageProcessor>();
            // This is an open generic registration: a request for ITenantDecommissionUtilities of
            // any T resolves to TenantDecommissionUtilities of the same T.
            services.AddTransient(typeof(ITenantDecommissionUtilities<>), typeof(TenantDecommissionUtilities<>));
            services.AddEventHandler<TenantDecommissionEventHandler>();
        }

        public static IServiceCollection AddDbContext(this IServiceCollection services, DbContextOptions dbContextOptions)
        {
            // The factory builds a new context on every resolution. Each context reuses the one
            // options instance captured here and gets its context properties provider from the
            // resolving service provider.
            return services.AddTransient(s =>
            {
                var contextPropertiesProvider = s.GetRequiredService<IContextPropertiesProvider>();
                return new TenantDecommissionDbContext(contextPropertiesProvider, dbContextOptions);
            });
        }

        /// <summary>
        /// This method is not an extension; it takes the mapper configuration expression and adds
        /// the module's profile to it.
        /// </summary>
        public static void AddMappingProfiles(IMapperConfigurationExpression mc)
        {
            mc.AddProfile<TenantDecommissionProfile>();
        }

        private static IServiceCollection AddTenantDecommissionScheduler(this IServiceCollection services, IConfiguration configuration)
        {
            // The scheduler keeps its task data in the database named by the TestManagementHub
            // connection string from DatabaseConfiguration.
            var connectionString = configuration.GetConfig<DatabaseConfiguration>().ConnectionStrings.TestManagementHub;
            services.AddScheduler(scheduler =>
            {
                // The connection string and the two name arguments are passed to the scheduler
                // exactly as given.
                scheduler.AddTaskService<TenantDecommissionBackgroundTask>(connectionString, "BackgroundTasks", "tenantdecom");
                // The handler is scoped, unlike the transient services registered elsewhere in
                // this class.
                scheduler.AddTaskHandler<TenantDecommissionBackgroundTaskHandler>(ServiceLifetime.Scoped);
            });

            return services;
        }
    }
}
