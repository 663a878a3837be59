/*
 * Registers the Xray Cloud services, controllers, background migration service and event handlers
 * with the plugin builder. The configuration service and the Jira Cloud API client factory are
 * transient, while the connector factory is a singleton. Controllers are discovered from the
 * assembly that holds XrayCloudConnectorController, and XrayCloudConnectionHandler is attached to
 * both the connector-created and connector-deleted events.
 */
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.JiraCloud.Connector.Services.Impl;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.XrayCloud.Connector.Controllers;
using UiPath.TestManagementHub.XrayCloud.Connector.Handler;
using UiPath.TestManagementHub.XRay.Connector;
using UiPath.TestManagementHub.XRay.Connector.Services.Impl;
using UiPath.TestManagementHub.XrayCloud.Connector.Services;
using UiPath.TestManagementHub.XrayCloud.Connector.Services.Impl;

namespace UiPath.TestManagementHub.XrayCloud.Connector;

public class XrayCloudPluginInitializer : XRayPluginInitializerBase
{
    public override int Priority => 110;

    public override void Initialize(IPluginBuilder pluginBuilder)
    {
        pluginBuilder.Services.AddTransient<IXrayCloudConfigurationService, XrayCloudConfigurationService>();

        pluginBuilder.Services.AddTransient<IJiraApiClientFactory, JiraCloudBasicAuthApiClientFactory>();
        // One instance is enough because the factory only returns its static connector.
        pluginBuilder.Services.AddSingleton<XrayCloudConnectorFactory>();

        pluginBuilder.AddControllers(typeof(XrayCloudConnectorController).Assembly);
        pluginBuilder.AddHostedService<MigrationBackgroundService>();

        pluginBuilder
            .AddEventHandler<ConnectorCreated, XrayCloudConnectionHandler>()
            .AddEventHandler<ConnectorDeleted, XrayCloudConnectionHandler>();
    }
}
