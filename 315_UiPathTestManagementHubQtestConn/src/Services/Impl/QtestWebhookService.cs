/*
 * Manages webhooks on a qTest server for one connection: one webhook for requirement events and
 * one for test case events. A webhook is linked to its connection only through a name built from
 * the endpoint and the connection id. Registering first deletes every webhook with that name and
 * then posts a new one, whose URL carries the connection token and the endpoint. Unregistering
 * lists the server's webhooks and deletes each one whose name matches.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Qtest.Api;
using UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.Qtest.Connector.Services.Impl;

public class QtestWebhookService : IQtestWebhookService
{
    private readonly ILogger<QtestWebhookService> _logger;
    private readonly IApplicationRoutingService _applicationRoutingService;
    
    /// <summary>
    /// These event names are sent to qTest as the Events list of a webhook.
    /// </summary>
    public const string WebhookRequirementCreated = "requirement_created";
    public const string WebhookRequirementUpdated = "requirement_updated";
    public const string WebhookRequirementDeleted = "requirement_deleted";
    public const string WebhookTestCaseCreated = "testcase_created";
    public const string WebhookTestCaseUpdated = "testcase_updated";
    public const string WebhookTestCaseDeleted = "testcase_deleted";

    public QtestWebhookService(ILogger<QtestWebhookService> logger, IApplicationRoutingService applicationRoutingService)
    {
        _logger = logger;
        _applicationRoutingService = applicationRoutingService;
    }

    public async Task RegisterRequirementsWebhookAsync(string connectionToken, Guid connectionId, IQtestApiClient client)
    {
        // Removing first keeps repeated registration from piling up webhooks: calling this twice
        // still leaves one webhook with this name.
        await UnregisterRequirementsWebhookAsync(connectionId, client);
        
        var events = new List<string>()
        {
            WebhookRequirementCreated, 
            WebhookRequirementUpdated,
            WebhookRequirementDeleted,
        };
        await RegisterWebhookAsync(connectionToken, "requirements", connectionId, 
            events, client);
    }

    public async Task RegisterTestCasesWebhookAsync(string connectionToken, Guid connectionId, IQtestApiClient client)
    {
        await UnregisterTestCasesWebhookAsync(connectionId, client);

        var events = new List<string>()
        {
            WebhookTestCaseCreated, 
            WebhookTestCaseUpdated,
            WebhookTestCaseDeleted,
        };
        await RegisterWebhookAsync(connectionToken, "testcases", connectionId, events, client);
    }

    public Task UnregisterRequirementsWebhookAsync(Guid connectionId, IQtestApiClient client)
    {
        return UnregisterWebhookAsync("requirements", connectionId, client);
    }

    public Task UnregisterTestCasesWebhookAsync(Guid connectionId, IQtestApiClient client)
    {
        return UnregisterWebhookAsync("testcases", connectionId, client);
    }

    private async Task RegisterWebhookAsync(string connectionToken, string endpoint, Guid connectionId, List<string> events, IQtestApiClient client)
    {
        var webhookName = GetWebhookName(endpoint, connectionId);

        // For example, token "t1" and endpoint "requirements" give the path
        // /api/qtestconnector/t1/requirements, which the routing service turns into an absolute
        // backend URL.
        var webhookUrl = _applicationRoutingService.GetBackendAbsoluteUrl($"/api/qtestconnector/{connectionToken}/{endpoint}");
        var webhook = new WebhookDto()
        {
            Name = webhookName,
            Url = webhookUrl,
            Events = events,
            SecretKey = "SecretKey",
            ResponseType = "json",
        };

        // The success message is logged only after this call returns without throwing.
        await client.RegisterWebhook(webhook);
        
        _logger.LogInformation(
            $"{nameof(QtestWebhookService)}: Webhooks created {webhookName} successfully");
    }

    private async Task UnregisterWebhookAsync(string endpoint, Guid connectionId, IQtestApiClient client)
    {
        var webhookName = GetWebhookName(endpoint, connectionId);

        // The full list of webhooks is fetched because they can only be matched by name here.
        var webhooks = await client.GetRegisteredWebhooks();

        // Every webhook with a matching name is deleted, not only the first. If none match,
        // nothing happens.
        foreach (var wh in webhooks)
        {
            if (wh.Name == webhookName)
            {
                await client.DeleteWebhook(wh);
                _logger.LogInformation(
                    $"{nameof(QtestWebhookService)}: Webhook {wh.Id}:{wh.Name} deleted successfully");
            }
        }
    }

    /// <summary>
    /// For example, "testcases" and connection id G give "UiPath_Webhook_testcases_G". If this
    /// format changes, webhooks that already exist are no longer found when unregistering.
    /// </summary>
    private string GetWebhookName(string endpointName, Guid connectionId) => $"UiPath_Webhook_{endpointName}_{connectionId}";
}
