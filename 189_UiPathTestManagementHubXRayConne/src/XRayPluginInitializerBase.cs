using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.XRay.Connector.BackgroundTasks;
using UiPath.TestManagementHub.XRay.Connector.Controllers;
using UiPath.TestManagementHub.XRay.Connector.Handler;
using UiPath.TestManagementHub.XRay.Connector.Mapping;
using UiPath.TestManagementHub.XRay.Connector.Persistence;
using UiPath.TestManagementHub.XRay.Connector.Services;
using UiPath.TestManagementHub.XRay.Connector.Services.Impl;
using UiPath.TestManagementHub.XRay.Connector.XRayApi;

namespace UiPath.TestManagementHub.XRay.Connector;

/// <summary>
/// Base of the Xray plug-ins (server, cloud). InitializeCommonServices registers what both share:
/// the Xray database, its services and mappings, the test case, execution and orchestrator event
/// handlers, the webhook controller, the Xray REST client and the background tasks.
/// </summary>
public abstract class XRayPluginInitializerBase : IPluginInitializer
{
    public abstract int Priority { get; }

    public abstract void Initialize(IPluginBuilder pluginBuilder);

    protected void InitializeCommonServices(IPluginBuilder pluginBuilder)
    {
        pluginBuilder.Services.AddHttpClient();
        pluginBuilder.Services
            .AddTransient<IXRayConnectionService, XRayConnectionService>()
            .AddTransient<IXRayTestCaseService, XRayTestCaseService>()
            .AddTransient<IXRayTestCaseLogService, XRayTestCaseLogService>()
            .AddTransient<IXRayTestExecutionService, XRayTestExecutionService>()
            .AddTransient<IXRayTestExecutionFacade, XRayTestExecutionFacade>()
            .AddTransient<IXRayApiClient, XRayApiClient>();

        pluginBuilder.AddDbContext<XRayConnectorDbContext>((t, c) => new XRayConnectorDbContext(t, c))
            .AddMapperProfile<XRayConnectionProfile>()
            .AddMapperProfile<XRayTestCaseProfile>()
            .AddMapperProfile<XRayTestCaseLogProfile>()
            .AddMapperProfile<XRayTestExecutionProfile>()
            .AddEventHandler<TestCaseCreated, XRayTestCaseHandler>()
            .AddEventHandler<TestCaseUpdated, XRayTestCaseHandler>()
            .AddEventHandler<TestCaseDeleted, XRayTestCaseHandler>()
            .AddEventHandler<TestExecutionCreated, XRayTestExecutionHandler>()
            .AddEventHandler<TestExecutionUpdated, XRayTestExecutionHandler>()
            .AddEventHandler<TestCaseLogCreated, XRayTestCaseLogHandler>()
            .AddEventHandler<TestCaseLogUpdated, XRayTestCaseLogHandler>()
            .AddEventHandler<OrchestratorTestExecutionSynchronized, XRayOrchestratorHandler>()
            .AddControllers(typeof(XRayConnectorWebhooksController).Assembly)
            .AddBackgroundTasks<XRayBackgroundTask>("BackgroundTasks", "tmxray");
        pluginBuilder.AddTaskHandler<XRayOrchestratorBackgroundTaskHandler>();
        pluginBuilder.AddTaskHandler<XRayUpdateAutomationBackgroundTaskHandler>();
    }
}
