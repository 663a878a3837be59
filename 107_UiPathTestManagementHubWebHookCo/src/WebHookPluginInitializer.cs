/*
 * Registers the webhook connector's parts with the plugin host: validators, HTTP and connection
 * services, token authorization, controllers, the database context, event and command handlers,
 * mapping profiles and background tasks.
 */
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.WebHook.Connector.BackgroundTasks;
using UiPath.TestManagementHub.WebHook.Connector.ApiClient;
using UiPath.TestManagementHub.WebHook.Connector.Handler;
using UiPath.TestManagementHub.WebHook.Connector.Mapping;
using UiPath.TestManagementHub.WebHook.Connector.Persistence;
using UiPath.TestManagementHub.WebHook.Connector.Services;
using UiPath.TestManagementHub.WebHook.Connector.Services.Impl;
using UiPath.TestManagementHub.WebHook.Connector.ApiClient.Impl;
using UiPath.TestManagementHub.WebHook.Connector.Controllers;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.Commands;
using FluentValidation;
using UiPath.TestManagementHub.WebHook.Connector.Validators;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;

namespace UiPath.TestManagementHub.WebHook.Connector;

public class WebHookPluginInitializer : IPluginInitializer
{
    public int Priority => 500;

    public void Initialize(IPluginBuilder pluginBuilder)
    {
        // Validators and the defect KPI service are scoped, giving one instance per scope. The
        // HTTP client factory and webhook services are transient, so WebHookConfigurationService,
        // for one, is created anew on each resolution.
        pluginBuilder.Services.AddScoped<IValidator<UpdateWebHookConfiguration>, WebHookConfigurationValidator>()
                .AddScoped<IValidator<UpdateDefectRequest>, UpdateDefectRequestValidator>()
                .AddScoped<IValidator<DefectWebHookResponseDto>, DefectWebHookResponseValidator>()
                .AddTransient<IWebHookHttpClientFactory, WebHookHttpClientFactory>()
                .AddTransient<IWebHookInvocationService, WebHookInvocationService>()
                .AddTransient<IWebHookConnectionService, WebHookConnectionService>()
                .AddTransient<IWebHookConfigurationService, WebHookConfigurationService>()
                .AddScoped<IDefectKPIService, WebHookDefectKpiService>();

        // Adds the "WebHookTokenValid" token authorization, backed by IWebHookConnectionService.
        pluginBuilder.AddTokenAuthorization<IWebHookConnectionService>("WebHookTokenValid");

        pluginBuilder.Services.AddHttpClients();

        // Controllers are discovered from the assembly that contains
        // WebHookConfigurationController.
        pluginBuilder.AddControllers(typeof(WebHookConfigurationController).Assembly);
        pluginBuilder.AddDbContext<WebHookConnectorDbContext>((t, c) => new WebHookConnectorDbContext(t, c));

        // One handler type receives both connector creation and deletion events.
        pluginBuilder.AddEventHandler<ConnectorCreated, WebHookConnectionHandler>()
            .AddEventHandler<ConnectorDeleted, WebHookConnectionHandler>();

        // Registered under "WebHook", the same string that WebHookConnector.Name returns.
        pluginBuilder.AddCommandHandler<CreateConnectorDefect, WebHookDefectHandler>("WebHook");

        pluginBuilder.AddMapperProfile<WebHookConnectionProfile>()
                .AddMapperProfile<WebHookDefectProfile>();

        pluginBuilder.AddBackgroundTasks<WebHookBackgroundTask>("BackgroundTasks", "tmwebhook");

        pluginBuilder.AddTaskHandler<WebHookCreateDefectBackgroundTaskHandler>();
    }
}
