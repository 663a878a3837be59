/*
 * Registers the Jira Server connector with the plugin host. It runs the shared Jira registrations
 * from the base class first, then adds the server-specific factories, API client, configuration
 * service and KPI service. Finally it wires the event, command and background task handlers, the
 * controllers and a token authorization policy.
 */
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Jira.Connector;
using UiPath.TestManagementHub.JiraServer.Connector.BackgroundTasks;
using UiPath.TestManagementHub.JiraServer.Connector.Controllers;
using UiPath.TestManagementHub.JiraServer.Connector.Handler;
using UiPath.TestManagementHub.JiraServer.Connector.Services;
using UiPath.TestManagementHub.JiraServer.Connector.Services.Impl;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.Jira.Connector.Services;

namespace UiPath.TestManagementHub.JiraServer.Connector;

public class JiraServerPluginInitializer : JiraPluginInitializerBase {

    public override int Priority => 200;
    public override void Initialize(IPluginBuilder pluginBuilder) {
        // The base registrations come first, so any registration below for the same service type
        // is added later and wins when a single instance is resolved.
        base.Initialize(pluginBuilder);

        // The connector factory is a singleton, but the API client and its factory are transient,
        // so each consumer of the factory gets its own client.
        pluginBuilder.Services.AddSingleton<JiraServerConnectorFactory>();
        pluginBuilder.Services.AddTransient<IJiraServerApiClient, JiraServerApiClient>();
        pluginBuilder.Services.AddTransient<JiraServerApiClientFactory>();
        pluginBuilder.Services.AddTransient<IJiraServerConfigurationService, JiraServerConfigurationService>();
        pluginBuilder.Services.AddScoped<IDefectKPIService, JiraServerDefectKPIService>();

        pluginBuilder.AddEventHandler<ConnectorCreated, JiraServerConnectionHandler>()
            .AddEventHandler<ConnectorDeleted, JiraServerConnectionHandler>();
        pluginBuilder.AddControllers(typeof(JiraServerConnectorController).Assembly);
        pluginBuilder.AddTokenAuthorization<IJiraConnectionService>("JiraTokenValid");
        pluginBuilder.AddCommandHandler<CreateConnectorDefect, JiraServerDefectHandler>("Jira");
        
        pluginBuilder.AddTaskHandler<JiraServerCreateDefectBackgroundTaskHandler>();
    }
}
