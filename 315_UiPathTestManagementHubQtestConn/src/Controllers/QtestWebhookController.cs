/*
 * Receives qTest webhook calls for requirements and test cases and forwards them to the sync
 * services. Each route carries a connection token, and the action first asks whether that token's
 * connection has the matching capability, answering 204 No Content if not. Otherwise the JSON body
 * is read as a WebhookDto and dispatched on its event type to a sync or delete call, answering 200
 * OK. Any exception during this is logged and also answered with 204.
 */
using System;
using System.Threading.Tasks;
using Asp.Versioning;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Qtest.Api.DTOs.Webhooks;
using UiPath.TestManagementHub.Qtest.Connector.Services;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Controllers;

namespace UiPath.TestManagementHub.Qtest.Connector.Controllers;

/// <summary>
/// Hidden from the API explorer and version-neutral; requests must satisfy the QtestTokenValid
/// policy, and 401 is the documented failure.
/// </summary>
[ApiVersionNeutral]
[Route(QtestWebhookHandler)]
[ApiController]
[Authorize(Policy = "QtestTokenValid")]
[ProducesResponseType(401)]
[ApiExplorerSettings(IgnoreApi = true)]
[EndpointSeverity(Severity.Informative, true)]
public class QtestWebhookController : AuthorizableControllerBase<QtestWebhookController>
{
    /// <summary>
    /// Base route, so the full paths are api/qtestconnector/{token}/requirements and
    /// api/qtestconnector/{token}/testcases.
    /// </summary>
    public const string QtestWebhookHandler = "api/qtestconnector";

    private readonly IQtestRequirementService _qtestRequirementService;
    private readonly IQtestConnectionService _qtestConnectionService;
    private readonly IQtestTestCaseService _qtestTestCaseService;

    public QtestWebhookController(
        ILogger<QtestWebhookController> logger,
        IQtestRequirementService qtestRequirementService,
        IQtestTestCaseService qtestTestCaseService,
        IQtestConnectionService qtestConnectionService) :
        base(logger)
    {
        // Each dependency is required; a null one throws at construction.
        _qtestRequirementService = qtestRequirementService ?? throw new ArgumentNullException(nameof(qtestRequirementService));
        _qtestConnectionService = qtestConnectionService ?? throw new ArgumentNullException(nameof(qtestConnectionService));
        _qtestTestCaseService = qtestTestCaseService ?? throw new ArgumentNullException(nameof(qtestTestCaseService));
    }

    [HttpPost("{token}/requirements")]
    [QtestPluginUsageAttribute]
    public async Task<ActionResult> Requirements(
        [FromRoute(Name = "token")] string token,
        [FromBody] JObject webhookInfo)
    {
        try
        {
            // check that connection has requirement capability enabled
            var hasRequirementCapability = await _qtestConnectionService.CheckRequirementCapabilityByTokenAsync(token);
            if (!hasRequirementCapability)
            {
                return NoContent();
            }

            // The body arrives as a raw JObject and is converted here, inside the try, so a
            // conversion failure ends in the logged 204.
            var webhookDto = webhookInfo.ToObject<WebhookDto>();
            await ProcessWebHookCall(token, webhookDto);
            return Ok();
        }
        catch (Exception e)
        {
            _logger.LogError(e, $"Error when processing Qtest webhook invocation: {e}");
            return NoContent();
        }
    }

    [HttpPost("{token}/testcases")]
    [QtestPluginUsageAttribute]
    public async Task<ActionResult> TestCase(
        [FromRoute(Name = "token")] string token,
        [FromBody] JObject webhookInfo)
    {
        try
        {
            // check that connection has testcase capability enabled
            var hasTestCaseCapability = await _qtestConnectionService.CheckTestCaseCapabilityByTokenAsync(token);
            if (!hasTestCaseCapability)
            {
                return NoContent();
            }

            // Same dispatch as the requirements action; the route decides only which capability is
            // checked, not which event types are handled.
            var webhookDto = webhookInfo.ToObject<WebhookDto>();
            await ProcessWebHookCall(token, webhookDto);
            return Ok();
        }
        catch (Exception e)
        {
            _logger.LogError(e, $"Error when processing Qtest webhook invocation: {e}");
            return NoContent();
        }
    }

    /// <summary>
    /// Requirement events read the Requirement part of the payload and test case events the
    /// Testcase part, each passing project id and item id with the token. Created and updated
    /// events both run a sync. Unknown event types match no case, and the caller still returns 200.
    /// </summary>
    private async Task ProcessWebHookCall(string token, WebhookDto webhookDto)
    {
        switch (webhookDto.EventType)
        {
            case "requirement_created":
            case "requirement_updated":
                await _qtestRequirementService.SyncQtestRequirementAsync(token, webhookDto.Requirement.ProjectId, webhookDto.Requirement.Id);
                break;
            case "requirement_deleted":
                await _qtestRequirementService.DeleteQtestRequirementAsync(token, webhookDto.Requirement.ProjectId, webhookDto.Requirement.Id);
                break;
            case "testcase_created":
            case "testcase_updated":
                await _qtestTestCaseService.SyncQtestTestCaseAsync(token, webhookDto.Testcase.ProjectId, webhookDto.Testcase.Id);
                break;
            case "testcase_deleted":
                await _qtestTestCaseService.DeleteQtestTestCaseAsync(token, webhookDto.Testcase.ProjectId, webhookDto.Testcase.Id);
                break;
        }
    }

}
