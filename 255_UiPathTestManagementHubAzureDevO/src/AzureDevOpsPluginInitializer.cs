/*
 * Registers what the Azure DevOps connector needs when the host loads the plugin: its services,
 * controllers, token policy, database context, event and command handlers, mapping profiles and
 * background task handlers. Initialize is the single entry point and works only through the
 * IPluginBuilder it is given, so each registration here decides how the host wires the connector.
 * Services are registered by interface, so handlers and controllers receive implementations from
 * the container rather than building them. The connection service registered first is also the
 * type that the token authorization policy relies on.
 */
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.AzureDevOps.Api;
using UiPath.TestManagementHub.AzureDevOps.Connector.BackgroundTasks;
using UiPath.TestManagementHub.AzureDevOps.Connector.Controllers;
using UiPath.TestManagementHub.AzureDevOps.Connector.Converters;
using UiPath.TestManagementHub.AzureDevOps.Connector.Handler;
using UiPath.TestManagementHub.AzureDevOps.Connector.Mapping;
using UiPath.TestManagementHub.AzureDevOps.Connector.Persistence;
using UiPath.TestManagementHub.AzureDevOps.Connector.Services;
using UiPath.TestManagementHub.AzureDevOps.Connector.Services.Impl;
using UiPath.TestManagementHub.AzureDevOps.Connector.Validators;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.AzureDevOps.Connector;
/// <remarks>
/// Only one instance of this class is created during one application run. It is created when the plugin assembly is loaded (Order 1).<br />
/// <para>Adding new libraries within this file postpones the loading of the plugin in order to reference embed resources from the entry assembly.</para>
/// </remarks>
public sealed class AzureDevOpsPluginInitializer : IPluginInitializer
{
    public int Priority => 400;

    public void Initialize(IPluginBuilder pluginBuilder)
    {
       // Transient services get a new instance on each resolution, so they share no state between
       // callers. The validator and the defect KPI service live for one scope. The single
       // DescriptionToHtmlConverter instance is shared by every consumer, so it must not hold
       // per-request state.
       pluginBuilder.Services
        .AddTransient<IAzureDevOpsConnectionService, AzureDevOpsConnectionService>()
        .AddTransient<IAzureDevOpsConfigurationService, AzureDevOpsConfigurationService>()
        .AddTransient<IAzureDevOpsRequirementService, AzureDevOpsRequirementService>()
        .AddTransient<IAzureDevOpsTestCaseService, AzureDevOpsTestCaseService>()
        .AddTransient<IAzureDevOpsTestExecutionFacade, AzureDevOpsTestExecutionFacade>()
        .AddTransient<IAzureDevOpsApiClient, AzureDevOpsApiClient>()
        .AddTransient<IAzureDevOpsApiClientFactory, AzureDevOpsApiClientFactory>()
        .AddTransient<ITestManagerExecutionFacade, TestManagerExecutionFacade>()
        .AddTransient<IAttachmentFacade, AttachmentFacade>()
        .AddScoped<IValidator<Payloads.Commands.UpdateAzureDevOpsConfiguration>, AzureDevOpsConfigurationValidator>()
        .AddScoped<IDefectKPIService, AzureDevOpsDefectKPIService>()
        .AddSingleton<DescriptionToHtmlConverter>();

        // a lot of configuration not related to conventions; we avoid manual configuration of things that can be changed
        pluginBuilder.AddControllers(typeof(AzureDevOpsConnectorController).Assembly);
        
        //Adding specific connector policies
        pluginBuilder.AddTokenAuthorization<IAzureDevOpsConnectionService>(AzureDevOpsConnectorConstants.ValidTokenPolicy);

        // add dbContext with the provided configuration
        pluginBuilder.AddDbContext<AzureDevOpsConnectorDbContext>((t, c) => new AzureDevOpsConnectorDbContext(t, c));

        // One handler class can be registered for several event types.
        // AzureDevOpsConnectionHandler covers both connector creation and deletion. The
        // CreateConnectorDefect command handler is keyed by "AzureDevOps", the same value as
        // AzureDevOpsConnectorConstants.ConnectorType.
        pluginBuilder
            .AddEventHandler<ConnectorCreated, AzureDevOpsConnectionHandler>()
            .AddEventHandler<ConnectorDeleted, AzureDevOpsConnectionHandler>()
            .AddEventHandler<RequirementCreated, AzureDevOpsRequirementHandler>()
            .AddEventHandler<RequirementDeleted, AzureDevOpsRequirementHandler>()
            .AddEventHandler<RequirementUnlinked, AzureDevOpsRequirementHandler>()
            .AddEventHandler<TestCaseCreated, AzureDevOpsTestCaseHandler>()
            .AddEventHandler<TestCaseDeleted, AzureDevOpsTestCaseHandler>()
            .AddEventHandler<TestCaseUpdated, AzureDevOpsTestCaseHandler>()
            .AddEventHandler<OrchestratorTestExecutionSynchronized, AzureDevOpsOrchestratorHandler>()
            .AddCommandHandler<CreateConnectorDefect, AzureDevOpsDefectHandler>("AzureDevOps");

        // Six mapping profiles, one each for connections, defects, entities, executions,
        // requirements and test cases, are chained on the same builder.
        pluginBuilder.AddMapperProfile<AzureDevOpsConnectionProfile>()
                     .AddMapperProfile<AzureDevOpsDefectProfile>()
                     .AddMapperProfile<AzureDevOpsEntityProfile>()
                     .AddMapperProfile<AzureDevOpsExecutionProfile>()
                     .AddMapperProfile<AzureDevOpsRequirementProfile>()
                     .AddMapperProfile<AzureDevOpsTestCaseProfile>();

        // register background tasks and their handlers
        pluginBuilder.AddBackgroundTasks<AzureDevOpsBackgroundTask>("BackgroundTasks", "tmazdevops");
        // The three task handlers are registered one by one, after AddBackgroundTasks has
        // registered AzureDevOpsBackgroundTask.
        pluginBuilder.AddTaskHandler<AzureDevOpsOrchestratorBackgroundTaskHandler>();
        pluginBuilder.AddTaskHandler<AzureDevOpsUpdateAutomationBackgroundTaskHandler>();
        pluginBuilder.AddTaskHandler<AzureDevOpsCreateDefectBackgroundTaskHandler>();
    }
}
