/*
 * Receives Jira webhook calls addressed by a per-connection token in the route, behind the
 * JiraTokenValid policy. The handler first asks the connection service whether the token's
 * connection has requirement capability. It then deserializes the body and dispatches on its
 * Action to create, update or delete a requirement. Any exception is logged and swallowed, and
 * every path answers 204 No Content, so the caller cannot tell success, skip or failure apart.
 */
using System;
using System.Threading.Tasks;
using Asp.Versioning;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.JiraApi.Serialization.Get;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Controllers;

namespace UiPath.TestManagementHub.Jira.Connector.Controllers;

[ApiController]
[Route("api/jiraconnector")]
[ApiVersionNeutral]
[Authorize(Policy = "JiraTokenValid")]
[ProducesResponseType(StatusCodes.Status401Unauthorized)]
[EndpointSeverity(Severity.Informative, true)]
public class JiraConnectorWebHooksController : AuthorizableControllerBase<JiraConnectorWebHooksController>
{
    private readonly IJiraConnectionService _jiraConnectionService;
    private readonly IJiraRequirementService _jiraRequirementService;

    public JiraConnectorWebHooksController(ILogger<JiraConnectorWebHooksController> logger, IJiraConnectionService jiraConnectionService, IJiraRequirementService jiraRequirementService)
        : base(logger)
    {
        _jiraConnectionService = jiraConnectionService ?? throw new ArgumentNullException(nameof(jiraConnectionService));
        _jiraRequirementService = jiraRequirementService ?? throw new ArgumentNullException(nameof(jiraRequirementService));
    }

    [HttpPost("{token}/webhook")]
    [JiraPluginUsage]
    public async Task<ActionResult> TriggerWebhook([FromRoute(Name = "token")] string token, [FromBody] JObject webhookInfo, [FromQuery] bool forceCreation = false)
    {
        try
        {
            var hasRequirementCapability = await _jiraConnectionService.CheckRequirementCapabilityByTokenAsync(token);
            // Without requirement capability the body is not even deserialized.
            if (!hasRequirementCapability) return NoContent();

            var tmhWebhook = webhookInfo.ToObject<TMHWebhook>();
            // Only "create", "update" and "delete" are handled; any other action, including a null
            // one, matches no case and does nothing.
            switch (tmhWebhook.Action)
            {
                case "create":
                    await _jiraRequirementService.CreateJiraRequirementAsync(token, tmhWebhook);
                    break;
                case "update":
                    // The forceCreation query flag, false by default, is passed only to updates.
                    await _jiraRequirementService.UpdateJiraRequirementAsync(token, tmhWebhook, forceCreation);
                    break;
                case "delete":
                    await _jiraRequirementService.DeleteJiraRequirementAsync(token, tmhWebhook);
                    break;
            }
        }
        catch (Exception e)
        {
            _logger.LogError($"Error when processing Jira webhook invocation: {e}");
        }
        return NoContent();
    }
}
