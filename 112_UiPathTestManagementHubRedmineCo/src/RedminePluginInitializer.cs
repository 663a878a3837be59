using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Redmine.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Redmine.Connector.Controllers;
using UiPath.TestManagementHub.Redmine.Connector.Converters;
using UiPath.TestManagementHub.Redmine.Connector.Handler;
using UiPath.TestManagementHub.Redmine.Connector.Mapping;
using UiPath.TestManagementHub.Redmine.Connector.Persistence;
using UiPath.TestManagementHub.Redmine.Connector.Services;
using UiPath.TestManagementHub.Redmine.Connector.Services.Impl;
using UiPath.TestManagementHub.RedmineApi;
using UiPath.TestManagementHub.RedmineApi.Impl;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.TestManagementHub.Redmine.Connector;

/// <summary>
/// Registers the Redmine connector with the hub: services, controllers, database context, event and
/// command handlers, mapping profiles, and the requirement polling (scheduler task, its handlers and
/// the interceptors that queue the next runs).
/// </summary>
public sealed class RedminePluginInitializer : IPluginInitializer
{
    public int Priority => 600;

    public void Initialize(IPluginBuilder pluginBuilder)
    {
        pluginBuilder.Services
            .AddTransient<IRedmineConnectionService, RedmineConnectionService>()
            .AddTransient<IRedmineConfigurationService, RedmineConfigurationService>()
            .AddTransient<IRedmineRequirementService, RedmineRequirementService>()
            .AddTransient<IRedmineRestService, RedmineRestService>()
            .AddTransient<IRedmineApiClient, RedmineApiClient>()
            .AddTransient<IRedmineApiClientFactory, RedmineApiClientFactory>()
            .AddSingleton<RedmineConnectorFactory>()
            .AddScoped<IDefectKPIService, RedmineDefectKPIService>()
            .AddTransient<RedmineDefectDescriptionConverter>();

        pluginBuilder.AddControllers(typeof(RedmineConnectorController).Assembly);

        pluginBuilder.AddDbContext<RedmineConnectorDbContext>((t, c) => new RedmineConnectorDbContext(t, c));

        pluginBuilder
            .AddEventHandler<ConnectorCreated, RedmineConnectionHandler>()
            .AddEventHandler<ConnectorDeleted, RedmineConnectionHandler>()
            .AddEventHandler<RequirementCreated, RedmineRequirementHandler>()
            .AddEventHandler<RequirementDeleted, RedmineRequirementHandler>()
            .AddEventHandler<RequirementUnlinked, RedmineRequirementHandler>()
            .AddCommandHandler<CreateConnectorDefect, RedmineDefectHandler>("Redmine");

        pluginBuilder
            .AddMapperProfile<RedmineConnectionProfile>()
            .AddMapperProfile<RedmineDefectProfile>()
            .AddMapperProfile<RedmineRequirementProfile>()
            .AddMapperProfile<RedmineTrackerProfile>();

        pluginBuilder.AddBackgroundTasks<RedmineBackgroundTask>("BackgroundTasks", "tmredmine");
        pluginBuilder.AddTaskHandler<RedmineBackgroundTaskSchedulerService>();
        pluginBuilder.AddTaskHandler<RedmineRequirementsSyncBackgroundTaskHandler>();
        pluginBuilder.AddTaskHandler<RedmineCreateDefectBackgroundTaskHandler>();
        pluginBuilder.Services
            .AddSingleton<IBackgroundTaskInitializer, RedmineTasksInitializer>()
            .AddSingleton<IBackgroundTaskInterceptor<RedmineBackgroundTask>, RedmineRequirementsSyncServiceInterceptor>()
            .AddSingleton<IBackgroundTaskInterceptor<RedmineBackgroundTask>, RedmineBackgroundTaskSchedulerServiceInterceptor>();
    }
}
