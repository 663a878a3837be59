using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Jira.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Jira.Connector.Controllers;
using UiPath.TestManagementHub.Jira.Connector.Converters;
using UiPath.TestManagementHub.Jira.Connector.Handler;
using UiPath.TestManagementHub.Jira.Connector.Mapping;
using UiPath.TestManagementHub.Jira.Connector.Persistence;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.Jira.Connector.Services.Impl;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Jira.Connector;

/// <summary>
/// What every Jira plug-in (server, cloud) needs: the Jira database, its services and mappings,
/// requirement events, the webhook controller, the background task store and the password
/// migration. Several Jira plug-ins share one store, so this is registered once per host.
/// </summary>
public abstract class JiraPluginInitializerBase : IPluginInitializer
{
    public abstract int Priority { get; }

    public virtual void Initialize(IPluginBuilder pluginBuilder)
    {
        if (pluginBuilder.Services.Any(s => s.ServiceType == typeof(IJiraConnectionService)))
        {
            return;
        }

        pluginBuilder.Services.AddHttpClient();
        pluginBuilder.Services
            .AddTransient<IJiraConnectionService, JiraConnectionService>()
            .AddTransient<IJiraConnectionSecretService, JiraConnectionSecretService>()
            .AddTransient<IJiraRequirementService, JiraRequirementService>()
            .AddTransient<IJiraDefectService, JiraDefectService>()
            .AddTransient<DescriptionToAtlassianTextFormattingConverter>();

        pluginBuilder.AddDbContext<JiraConnectorDbContext>((t, c) => new JiraConnectorDbContext(t, c))
            .AddMapperProfile<JiraConnectionProfile>()
            .AddMapperProfile<JiraConnectionSecretProfile>()
            .AddMapperProfile<JiraRequirementProfile>()
            .AddMapperProfile<JiraDefectProfile>()
            .AddEventHandler<RequirementCreated, JiraRequirementHandler>()
            .AddEventHandler<RequirementDeleted, JiraRequirementHandler>()
            .AddEventHandler<RequirementUnlinked, JiraRequirementHandler>()
            .AddControllers(typeof(JiraConnectorWebHooksController).Assembly)
            .AddBackgroundTasks<JiraBackgroundTask>("BackgroundTasks", "tmjira")
            .AddHostedService<MigrationBackgroundService>();
    }
}
