/*
 * Registers the basic-auth Jira Cloud connector with the plugin host. It adds the shared Jira
 * setup from the base initializer, then this connector's services, event, command and task
 * handlers, and its controllers.
 */
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.JiraCloud.Connector.BackgroundTasks;
using UiPath.TestManagementHub.JiraCloud.Connector.Controllers;
using UiPath.TestManagementHub.JiraCloud.Connector.Handler;
using UiPath.TestManagementHub.JiraCloud.Connector.Services;
using UiPath.TestManagementHub.JiraCloud.Connector.Services.Impl;
using UiPath.TestManagementHub.Jira.Connector;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.JiraCloud.Connector
{
    public class JiraCloudBasicAuthPluginInitializer : JiraPluginInitializerBase
    {
        public override int Priority => 210;

        public override void Initialize(IPluginBuilder pluginBuilder)
        {
            // Base registrations are added before this connector's own.
            base.Initialize(pluginBuilder);

            // The connector factory is a singleton, while the API client and its factory are
            // transient, so each resolved client factory gets its own client instance. The KPI
            // service is scoped.
            pluginBuilder.Services
                .AddSingleton<JiraCloudBasicAuthConnectorFactory>()
                .AddTransient<IJiraCloudBasicAuthApiClient, JiraCloudBasicAuthApiClient>()
                .AddTransient<JiraCloudBasicAuthApiClientFactory>()
                .AddTransient<IJiraCloudBasicAuthConfigurationService, JiraCloudBasicAuthConfigurationService>()
                .AddScoped<IDefectKPIService, JiraCloudBasicAuthDefectKPIService>();

            // Both connector creation and deletion events go to the same connection handler.
            pluginBuilder
                .AddEventHandler<ConnectorCreated, JiraCloudBasicAuthConnectionHandler>()
                .AddEventHandler<ConnectorDeleted, JiraCloudBasicAuthConnectionHandler>();

            pluginBuilder.AddControllers(typeof(JiraCloudBasicAuthConnectorController).Assembly);

            // Defect commands are routed to this handler under the key JiraCloudBasicAuth, the
            // same string as the connector's Name.
            pluginBuilder.AddCommandHandler<CreateConnectorDefect, JiraCloudBasicAuthDefectHandler>("JiraCloudBasicAuth");

            pluginBuilder.AddTaskHandler<JiraCloudBasicAuthCreateDefectBackgroundTaskHandler>();
        }
    }
}
