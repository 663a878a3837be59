/*
 * Registers everything the qTest connector needs with the plugin builder during startup. It wires
 * up the API clients, facades and domain services, the connector's database context, AutoMapper
 * profiles, background tasks, handlers for hub events, a defect command handler, background task
 * handlers, API controllers and a token authorization policy. Handlers and controllers registered
 * here resolve their dependencies from these same registrations.
 */
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Converters;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.Qtest.Api;
using UiPath.TestManagementHub.Qtest.Api.Impl;
using UiPath.TestManagementHub.Qtest.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Qtest.Connector.Controllers;
using UiPath.TestManagementHub.Qtest.Connector.Handlers;
using UiPath.TestManagementHub.Qtest.Connector.Mappings;
using UiPath.TestManagementHub.Qtest.Connector.Persistence;
using UiPath.TestManagementHub.Qtest.Connector.Services;
using UiPath.TestManagementHub.Qtest.Connector.Services.Impl;
using UiPath.TestManagementHub.Qtest.Connector.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Qtest.Connector
{
#pragma warning disable CS1591
    public sealed class QtestPluginInitializer : IPluginInitializer
    {
        public int Priority => 60;

        public void Initialize(IPluginBuilder pluginBuilder)
        {
            // Most services are transient, so a new instance is built for each resolution. The
            // text-area converter is a singleton, and the configuration validator is scoped to the
            // request.
            pluginBuilder.Services
                .AddTransient<IQtestConnectionService, QtestConnectionService>()
                .AddTransient<IQtestConfigurationService, QtestConfigurationService>()
                .AddTransient<IQtestClientFacade, QtestClientFacade>()
                .AddTransient<IQtestApiClient, QtestApiClient>()
                .AddTransient<IQtestApiClientFactory, QtestApiClientFactory>()
                .AddTransient<IQtestRequirementService, QtestRequirementService>()
                .AddTransient<IQtestTestCaseService, QtestTestCaseService>()
            .AddTransient<IQtestWebhookService, QtestWebhookService>()
            .AddTransient<IQtestAuthHandler, QtestAuthHandler>()
            .AddTransient<IQtestTestExecutionFacade, QtestTestExecutionFacade>()
            .AddTransient<ITestManagerExecutionFacade, TestManagerExecutionFacade>()
            .AddTransient<IQtestTestExecutionService, QtestTestExecutionService>()
            .AddTransient<IQtestTestCaseLogService, QtestTestCaseLogService>()
            .AddSingleton<DefectDescriptionSimpleTextAreaConverter>()
            .AddScoped<IValidator<Payloads.Commands.CreateOrUpdateQtestConfiguration>, QtestConfigurationValidator>();

            // The factory passes both builder-supplied arguments straight into the
            // QtestConnectorDbContext constructor.
            pluginBuilder.AddDbContext<QtestConnectorDbContext>((t, c) => new QtestConnectorDbContext(t, c));

            pluginBuilder
                .AddMapperProfile<QtestConnectionProfile>()
                .AddMapperProfile<QtestFieldTypeProfile>()
                .AddMapperProfile<QtestDefectProfile>()
                .AddMapperProfile<QtestRequirementProfile>()
                .AddMapperProfile<QtestTestCaseProfile>()
                .AddMapperProfile<QtestExecutionProfile>();

            pluginBuilder
               .AddBackgroundTasks<QtestBackgroundTask>("BackgroundTasks", "tmqtest");

            // One handler class can serve several event types: QtestConnectionHandler handles
            // connector creation and deletion, QtestRequirementHandler handles requirement
            // creation, deletion and unlinking, and QtestTestCaseHandler handles test case
            // creation, update and deletion.
            pluginBuilder
                .AddEventHandler<ConnectorCreated, QtestConnectionHandler>()
                .AddEventHandler<ConnectorDeleted, QtestConnectionHandler>()
                .AddEventHandler<RequirementCreated, QtestRequirementHandler>()
                .AddEventHandler<RequirementDeleted, QtestRequirementHandler>()
                .AddEventHandler<RequirementUnlinked, QtestRequirementHandler>()
                .AddEventHandler<TestCaseCreated, QtestTestCaseHandler>()
                .AddEventHandler<TestCaseUpdated, QtestTestCaseHandler>()
                .AddEventHandler<TestCaseDeleted, QtestTestCaseHandler>()
                .AddEventHandler<OrchestratorTestExecutionSynchronized, QtestOrchestratorHandler>();

            pluginBuilder.Services.AddScoped<IDefectKPIService, QtestDefectKPIService>();

            // The handler is registered under the "qTest" connector type name, tying
            // CreateConnectorDefect for this connector to QtestDefectHandler.
            pluginBuilder.AddCommandHandler<CreateConnectorDefect, QtestDefectHandler>(QtestConnectorConstants.ConnectorType);

            // These handlers process background work for creating defects, updating automation and
            // handling Orchestrator executions.
            pluginBuilder.AddTaskHandler<QtestCreateDefectBackgroundTaskHandler>();
            pluginBuilder.AddTaskHandler<QtestUpdateAutomationBackgroundTaskHandler>();
            pluginBuilder.AddTaskHandler<QtestOrchestratorBackgroundTaskHandler>();

            // Controllers are discovered from the assembly that contains QtestConnectorController.
            pluginBuilder.AddControllers(typeof(QtestConnectorController).Assembly);

            // The ValidTokenPolicy name is bound to IQtestConnectionService as the token
            // authorization source.
            pluginBuilder.AddTokenAuthorization<IQtestConnectionService>(QtestConnectorConstants.ValidTokenPolicy);

            pluginBuilder.AddBackgroundTasks<QtestBackgroundTask>("BackgroundTasks", "tmqtest");
        }
    }
#pragma warning restore
}
