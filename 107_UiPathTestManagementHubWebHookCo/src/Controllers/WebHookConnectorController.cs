/*
 * Receives inbound calls from an external webhook system, addressed by a token in the route and
 * gated by the WebHookTokenValid authorization policy. The defect endpoint asks
 * IWebHookConnectionService whether the token's connection supports defects. If it does, the
 * endpoint publishes a ConnectorDefectSynced event on the service bus with the external key and
 * link for bus subscribers. A liveness endpoint lets the caller confirm that its token is
 * accepted.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Asp.Versioning;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;
using UiPath.TestManagementHub.WebHook.Connector.Services;
using UiPath.TestManagementHub.WebApiCommon.Attributes;

namespace UiPath.TestManagementHub.WebHook.Connector.Controllers
{
    /// <summary>
    /// Version-neutral, so the route carries no version segment and no project segment.
    /// </summary>
    [ApiVersionNeutral]
    [Route("api/webhookconnector")]
    [ApiController]
    [Authorize(Policy = "WebHookTokenValid")]
    [ProducesResponseType((int)HttpStatusCode.Unauthorized)]
    [EndpointSeverity(Severity.Sev4, true)]
    public class WebHookConnectorController : ControllerBase
    {
        private readonly ILogger<WebHookConnectorController> _logger;
        private readonly IWebHookConnectionService _connectionService;
        private readonly ISimpleServiceBus _simpleServiceBus;

        public WebHookConnectorController(ILogger<WebHookConnectorController> logger,
            IWebHookConnectionService connectionService,
            ISimpleServiceBus simpleServiceBus)
        {
            _logger = logger;
            _connectionService = connectionService;
            _simpleServiceBus = simpleServiceBus;
        }

        [HttpPost("{token}/defects")]
        public async Task<ActionResult> Defect([FromRoute(Name = "token")] string token, [FromBody] UpdateDefectRequest request)
        {
            try
            {
                // A connection without defect capability gets 400 and no event is published.
                var hasDefectCapability = await _connectionService.CheckDefectCapabilityByTokenAsync(token);
                if (!hasDefectCapability)
                {
                    return BadRequest();
                }

                // InProgress is published here, carrying the webhook's own defect key and link for
                // the internal defect identified by TmDefectId.
                var connectorDefectSynced = new ConnectorDefectSynced()
                {
                    CorrelationId = request.CorrelationId,
                    ExternalUrl = request.Url,
                    Id = request.TmDefectId,
                    Key = request.Key,
                    SyncStatus = SyncStatus.InProgress,
                };
                await _simpleServiceBus.Publish(connectorDefectSynced);
            }
            catch (Exception e)
            {
                // Errors from the capability check or the publish are only logged; the caller
                // still gets 204, so such failures show up only in logs.
                _logger.LogError($"Error when update defect request: {e}");
            }

            return NoContent();
        }

        /// <summary>
        /// Returns 200 with no body once the token policy has let the request in.
        /// </summary>
        [HttpPost("{token}/isalive")]
        public ActionResult IsAlive([FromRoute(Name = "token")] string token)
        {
            return Ok();
        }
    }
}
