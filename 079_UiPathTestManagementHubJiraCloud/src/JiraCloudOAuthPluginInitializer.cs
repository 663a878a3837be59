using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Jira.Connector;
using UiPath.TestManagementHub.JiraCloudOAuth.Connector.BackgroundTasks;
using UiPath.TestManagementHub.JiraCloudOAuth.Connector.Controllers;
using UiPath.TestManagementHub.JiraCloudOAuth.Connector.Handler;
using UiPath.TestManagementHub.JiraCloudOAuth.Connector.Services;
using UiPath.TestManagementHub.JiraCloudOAuth.Connector.Services.Impl;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.JiraCloudOAuth.Connector;

/// <summary>
/// Wires the Jira Cloud OAuth services into the shared Jira plug-in setup. The "JiraCloudOAuth"
/// key is the connector's Name.
/// </summary>
public class JiraCloudOAuthPluginInitializer : JiraPluginInitializerBase
{
    public override int Priority => 220;

    public override void Initialize(IPluginBuilder pluginBuilder)
    {
        base.Initialize(pluginBuilder);

        pluginBuilder.Services
            .AddSingleton<JiraCloudOAuthConnectorFactory>()
            .AddTransient<IJiraCloudOAuthApiClient, JiraCloudOAuthApiClient>()
            .AddTransient<JiraCloudOAuthApiClientFactory>()
            .AddTransient<IJiraCloudOAuthConfigurationService, JiraCloudOAuthConfigurationService>();

        pluginBuilder
            .AddEventHandler<ConnectorCreated, JiraCloudOAuthConnectionHandler>()
            .AddEventHandler<ConnectorDeleted, JiraCloudOAuthConnectionHandler>();

        pluginBuilder.AddControllers(typeof(JiraCloudOAuthConnectorController).Assembly);
        pluginBuilder.AddCommandHandler<CreateConnectorDefect, JiraCloudOAuthDefectHandler>("JiraCloudOAuth");

        pluginBuilder.AddTaskHandler<JiraCloudOAuthCreateDefectBackgroundTaskHandler>();
    }
}
