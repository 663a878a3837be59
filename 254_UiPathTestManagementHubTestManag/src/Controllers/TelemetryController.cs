/*
 * Accepts custom telemetry events from any authenticated UI caller and forwards each one to the
 * telemetry service. The class attributes keep the endpoint out of the API explorer and apply the
 * Forbidden-scope OAuth attribute and Error endpoint severity to it.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;
using UiPath.TestManagementHub.Common.Security;

namespace UiPath.TestManagementHub.TestManagement.Controllers
{
    /// <summary>
    /// Telemetry controller.
    /// </summary>
    [ApiVersionNeutral]
    [Route("api/telemetry")]
    [ApiController]
    [ProducesResponseType(401)]
    [ProducesResponseType(400)]
    [ProducesResponseType(500)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsAuthenticated)]
    [OAuthAuthorize(OAuthScopeNames.Forbidden)]
    [ApiExplorerSettings(IgnoreApi = true)]
    [EndpointSeverity(Severity.Error)]
    public class TelemetryController : AuthorizableControllerBase<TelemetryController>
    {
        private readonly ITelemetryService _telemetryService;

        /// <summary>
        /// Initializes a new instance of the <see cref="TelemetryController"/> class.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        /// <param name="telemetryService">Telemetry service.</param>
        public TelemetryController(ILogger<TelemetryController> logger, ITelemetryService telemetryService) :
            base(logger)
        {
            // A missing telemetry service fails at construction rather than when the first event
            // arrives.
            _telemetryService = telemetryService ?? throw new ArgumentNullException(nameof(telemetryService));
        }

        /// <summary>
        /// Posts a custom telemetry event in insights.
        /// </summary>
        /// <param name="telemetryEvent">Telemetry event payload.</param>
        [HttpPost("event")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        public ActionResult SendCustomEvent([FromBody] TelemetryEvent telemetryEvent)
        {
            // The call is synchronous and its result is not inspected; the payload is passed on as
            // bound, and the client gets 200 with no body once TrackEvent returns.
            _telemetryService.TrackEvent(telemetryEvent);
            return Ok();
        }
    }
}
