/*
 * Registers everything the SAP connector plugin needs when the host calls Initialize. This covers
 * the configuration, connection and factory services, its database context, one handler for both
 * connector created and deleted events, its controllers and mapper profile, the scheduler task
 * handlers and interceptors used for heatmap data polling, and its background task type. All
 * wiring happens in one pass; nothing is resolved or run here.
 */
using Microsoft.Extensions.DependencyInjection;
using UiPath.Scheduler.AspNetCore.Extensions;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Sap.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Sap.Connector.Controllers;
using UiPath.TestManagementHub.Sap.Connector.Handler;
using UiPath.TestManagementHub.Sap.Connector.Mapping;
using UiPath.TestManagementHub.Sap.Connector.Persistence;
using UiPath.TestManagementHub.Sap.Connector.Services;
using UiPath.TestManagementHub.Sap.Connector.Services.Impl;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Sap.Connector
{
    public class SapPluginInitializer : IPluginInitializer
    {
        public int Priority => 700;

        public void Initialize(IPluginBuilder pluginBuilder)
        {
            // Transient lifetime: a new instance is created each time one of these interfaces is
            // resolved.
            pluginBuilder.Services
                .AddTransient<ISapConfigurationService, SapConfigurationService>()
                .AddTransient<ISapConnectionService, SapConnectionService>()
                .AddTransient<ISapConnectorFactory, SapConnectorFactory>();

            pluginBuilder.AddDbContext<SapConnectorDbContext>((t, c) => new SapConnectorDbContext(t, c));

            // Handlers - used to handle Connector created/deleted events
            pluginBuilder
                .AddEventHandler<ConnectorCreated, SapConnectionHandler>()
                .AddEventHandler<ConnectorDeleted, SapConnectionHandler>();

            pluginBuilder.AddControllers(typeof(SapConnectorController).Assembly);
            pluginBuilder.AddMapperProfile<SapConnectionProfile>();

            // Heatmap/Data polling
            AddHeatmapDataPolling(pluginBuilder.Services);

            pluginBuilder.AddBackgroundTasks<SapBackgroundTask>("BackgroundTasks", "tmsap");
        }

        private static void AddHeatmapDataPolling(IServiceCollection services)
        {
            // The task initializer is a singleton, while the three task handlers below are scoped,
            // so each scope gets its own handler instances instead of one shared for the
            // application's lifetime.
            services.AddSingleton<IBackgroundTaskInitializer, SapTasksInitializer>();
            services.AddScheduler(scheduler =>
            {
                scheduler.AddTaskHandler<SapBackgroundTaskSchedulerService>(Microsoft.Extensions.DependencyInjection.ServiceLifetime.Scoped);
                scheduler.AddTaskHandler<SapHeatmapDataSyncBackgroundTaskHandler>(Microsoft.Extensions.DependencyInjection.ServiceLifetime.Scoped);
                scheduler.AddTaskHandler<SapBackgroundTaskHeatmapSyncService>(Microsoft.Extensions.DependencyInjection.ServiceLifetime.Scoped);
            });
            // Both interceptors are registered against the same service type, so a consumer that
            // asks for all registrations receives both. The scheduler interceptor in this
            // connector declares OrderNo 20.
            services.AddSingleton<IBackgroundTaskInterceptor<SapBackgroundTask>, SapHeatmapDataSyncServiceInterceptor>();
            services.AddSingleton<IBackgroundTaskInterceptor<SapBackgroundTask>, SapBackgroundTaskSchedulerServiceInterceptor>();
        }
    }
}
