/*
 * Receives Jira/Xray webhook calls at api/xrayconnector/{token}/webhook, guarded by the
 * XRayTokenValid policy. The route token identifies the connection. If that connection lacks test
 * case capability, the call is acknowledged and ignored. Otherwise the body is read as a
 * TMHWebhook, and its Action routes it to create, update or delete in IXRayTestCaseService. The
 * endpoint always answers 204 No Content.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.JiraApi.Serialization.Get;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.XRay.Connector.Services;
using Asp.Versioning;

namespace UiPath.TestManagementHub.XRay.Connector.Controllers
{
    [ApiVersionNeutral]
    [Route("api/xrayconnector")]
    [ApiController]
    [XrayPluginUsage]
    [Authorize(Policy = XRayConnectorConstants.ValidTokenPolicy)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    public class XRayConnectorWebhooksController : AuthorizableControllerBase<XRayConnectorWebhooksController>
    {
        private readonly IXRayConnectionService _xRayConnectionService;
        private readonly IXRayTestCaseService _xRayTestCaseService;

        public XRayConnectorWebhooksController(
            ILogger<XRayConnectorWebhooksController> logger,
            IXRayConnectionService xRayConnectionService,
            IXRayTestCaseService xRayTestCaseService)
            : base(logger)
        {
            _xRayConnectionService = xRayConnectionService ?? throw new ArgumentNullException(nameof(xRayConnectionService));
            _xRayTestCaseService = xRayTestCaseService ?? throw new ArgumentNullException(nameof(xRayTestCaseService));
        }

        [HttpPost("{token}/webhook")]
        public async Task<ActionResult> TriggerWebhook(
            [FromRoute(Name = "token")] string token,
            [FromBody] JObject webhookInfo,
            [FromQuery] bool forceCreation = false)
        {
            try
            {
                var hasTestCaseCapability = await _xRayConnectionService.CheckTestCaseCapabilityByTokenAsync(token);
                // Connections without test case capability still get 204, so the sender sees no
                // difference from a processed call.
                if (!hasTestCaseCapability)
                {
                    return NoContent();
                }
                var xRayWebhook = webhookInfo.ToObject<TMHWebhook>();
                // Action is compared case-sensitively to the three literals, so any other value,
                // such as "Create" or null, matches no case and is ignored.
                switch (xRayWebhook.Action)
                {
                    case "create":
                        await _xRayTestCaseService.CreateXRayTestCaseAsync(token, xRayWebhook);
                        break;
                    case "update":
                        // forceCreation comes from the query string and only affects updates.
                        await _xRayTestCaseService.UpdateXRayTestCaseAsync(token, xRayWebhook, forceCreation);
                        break;
                    case "delete":
                        await _xRayTestCaseService.DeleteXrayTestCaseAsync(token, xRayWebhook);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Every exception is logged and swallowed, so the sender receives 204 even when
                // processing failed.
                _logger.LogError($"Error when processing Jira/Xray webhook invocation: {ex}");
            }
            return NoContent();
        }
    }
}
