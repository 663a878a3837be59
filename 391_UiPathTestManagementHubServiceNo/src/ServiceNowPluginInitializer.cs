/*
 * Registers the ServiceNow connector with the plugin host in one Initialize call on the supplied
 * builder. It adds services with their dependency-injection lifetimes, controllers from the
 * connector's assembly, a token authorization check, the database context, and event and command
 * handlers. It also adds mapping profiles and a background task with its handlers. Nothing runs
 * here; the host resolves and invokes these registrations later. Handler classes are registered
 * once per message type they receive, so ServiceNowRequirementHandler and
 * ServiceNowTestCaseHandler each serve three event types.
 */
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Converters;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.ServiceNow.Api;
using UiPath.TestManagementHub.ServiceNow.Connector.BackgroundTasks;
using UiPath.TestManagementHub.ServiceNow.Connector.Controllers;
using UiPath.TestManagementHub.ServiceNow.Connector.Persistence;
using UiPath.TestManagementHub.ServiceNow.Connector.Handler;
using UiPath.TestManagementHub.ServiceNow.Connector.Mapping;
using UiPath.TestManagementHub.ServiceNow.Connector.Services;
using UiPath.TestManagementHub.ServiceNow.Connector.Services.Impl;
using UiPath.TestManagementHub.ServiceNow.Connector.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;

namespace UiPath.TestManagementHub.ServiceNow.Connector;

public class ServiceNowPluginInitializer : IPluginInitializer
{
    /// <summary>
    /// Constant 300 reported to the plugin host through IPluginInitializer; how initializers are
    /// ordered by it is decided by the host, not here.
    /// </summary>
    public int Priority { get => 300; }

    /// <summary>
    /// Under Microsoft dependency injection, the scoped connection service and validator are shared
    /// by all consumers within one scope, including the token authorization below that names
    /// IServiceNowConnectionService. Transient services get a new instance on each resolution, and
    /// the description converter keeps one instance for the container's lifetime. Only the defect
    /// command handler is registered with a key, "ServiceNow"; the event handlers take none.
    /// </summary>
    public void Initialize(IPluginBuilder pluginBuilder)
    {
        // DI
        pluginBuilder.Services
            .AddScoped<IServiceNowConnectionService, ServiceNowConnectionService>()
            .AddTransient<IServiceNowConfigurationService, ServiceNowConfigurationService>()
            .AddTransient<IServiceNowRequirementService, ServiceNowRequirementService>()
            .AddTransient<IServiceNowTestCaseService, ServiceNowTestCaseService>()
            .AddTransient<IServiceNowTestExecutionFacade, ServiceNowTestExecutionFacade>()
            .AddTransient<IServiceNowTestExecutionService, ServiceNowTestExecutionService>()
            .AddTransient<IServiceNowTestCaseLogService, ServiceNowTestCaseLogService>()
            .AddTransient<IServiceNowResultPusher, ServiceNowResultPusher>()
            .AddTransient<ITestManagerExecutionFacade, TestManagerExecutionFacade>()
            .AddTransient<IAttachmentFacade, AttachmentFacade>()
            .AddTransient<IGuidCreator, GuidCreator>()
            .AddTransient<IServiceNowApiClient, ServiceNowApiClient>()
            .AddTransient<IServiceNowApiClientFactory,ServiceNowApiClientFactory>()
            .AddScoped<IValidator<UpdateServiceNowConfiguration>, ServiceNowConfigurationValidator>()
            .AddScoped<IDefectKPIService, ServiceNowDefectKPIService>()
            .AddSingleton<DefectDescriptionSimpleTextAreaConverter>()
        ;

        // Controllers
        pluginBuilder.AddControllers(typeof(ServiceNowConnectorController).Assembly);

        // Authorizations
        pluginBuilder.AddTokenAuthorization<IServiceNowConnectionService>("ServiceNowTokenValid");

        // Persistence
        pluginBuilder.AddDbContext<ServiceNowConnectorDbContext>((t, c) => new ServiceNowConnectorDbContext(t, c));

        // Event handlers
        pluginBuilder.AddEventHandler<ConnectorCreated, ServiceNowConnectionHandler>()
            .AddEventHandler<ConnectorDeleted, ServiceNowConnectionHandler>()
            .AddEventHandler<RequirementCreated, ServiceNowRequirementHandler>()
            .AddEventHandler<RequirementDeleted, ServiceNowRequirementHandler>()
            .AddEventHandler<RequirementUnlinked, ServiceNowRequirementHandler>()
            .AddEventHandler<TestCaseCreated, ServiceNowTestCaseHandler>()
            .AddEventHandler<TestCaseDeleted, ServiceNowTestCaseHandler>()
            .AddEventHandler<TestCaseUpdated, ServiceNowTestCaseHandler>()
            .AddEventHandler<OrchestratorTestExecutionSynchronized, ServiceNowOrchestratorHandler>();

        // Command handlers
        pluginBuilder.AddCommandHandler<CreateConnectorDefect, ServiceNowDefectHandler>("ServiceNow");

        // Mapping profiles
        pluginBuilder
            .AddMapperProfile<ServiceNowConnectionProfile>()
            .AddMapperProfile<ServiceNowDefectProfile>()
            .AddMapperProfile<ServiceNowEntityProfile>()
            .AddMapperProfile<ServiceNowRequirementProfile>()
            .AddMapperProfile<ServiceNowTestCaseProfile>()
            .AddMapperProfile<ServiceNowExecutionProfile>()
        ;

        // The two strings are handed to the host as they stand, and the three task handlers after
        // this line are each registered separately with AddTaskHandler.
        pluginBuilder.AddBackgroundTasks<ServiceNowBackgroundTask>("BackgroundTasks", "tmsnow");
        pluginBuilder.AddTaskHandler<ServiceNowOrchestratorBackgroundTaskHandler>();
        pluginBuilder.AddTaskHandler<ServiceNowUpdateAutomationBackgroundTaskHandler>();
        pluginBuilder.AddTaskHandler<ServiceNowCreateDefectBackgroundTaskHandler>();
    }
}
