/*
 * Wires the Xray Server connector into the plugin host. It first registers the shared Xray
 * services. It then adds the server connector factory, the Jira Server API client factory, the
 * configuration service, this assembly's controllers, token authorization, a migration background
 * worker, and event handlers for connector creation and deletion. The initializer reports a
 * priority of 100.
 */
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.JiraServer.Connector.Services.Impl;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.XRay.Connector;
using UiPath.TestManagementHub.XRay.Connector.Services;
using UiPath.TestManagementHub.XRay.Connector.Services.Impl;
using UiPath.TestManagementHub.XrayServer.Connector.Controllers;
using UiPath.TestManagementHub.XrayServer.Connector.Handler;
using UiPath.TestManagementHub.XrayServer.Connector.Services;
using UiPath.TestManagementHub.XrayServer.Connector.Services.Impl;

namespace UiPath.TestManagementHub.XrayServer.Connector
{
    public class XrayServerPluginInitializer : XRayPluginInitializerBase
    {
        public override int Priority => 100;

        public override void Initialize(IPluginBuilder pluginBuilder)
        {
            InitializeCommonServices(pluginBuilder);
            // The factory is a singleton, and the connector it returns is static anyway, so all
            // consumers share one connector.
            pluginBuilder.Services.AddSingleton<XrayServerConnectorFactory>();
            // Any code that resolves IJiraApiClientFactory gets the Jira Server client factory.
            pluginBuilder.Services.AddTransient<IJiraApiClientFactory, JiraServerApiClientFactory>();
            pluginBuilder.Services.AddTransient<IXrayServerConfigurationService, XrayServerConfigurationService>();
            pluginBuilder.AddControllers(typeof(XrayServerConnectorController).Assembly);
            // Registers token authorization under the name "XRayTokenValid", backed by
            // IXRayConnectionService.
            pluginBuilder.AddTokenAuthorization<IXRayConnectionService>("XRayTokenValid");

            // db migration background worker
            pluginBuilder.AddHostedService<MigrationBackgroundService>();

            // One handler type serves both events; AddEventHandler returns the builder, which lets
            // the second registration chain on.
            pluginBuilder.AddEventHandler<ConnectorCreated, XrayServerConnectionHandler>()
                .AddEventHandler<ConnectorDeleted, XrayServerConnectionHandler>();
        }
    }
}
