/*
 * Serves the current caller's stored session data through three GET endpoints under
 * api/usersessions, and is exempt from maintenance filtering. Each action takes the session id
 * from the request's operation context, loads that session through the session service, and
 * returns only the part that endpoint exposes. Where token expiry or session state are returned,
 * they come from the request's user context rather than from the stored session. The controller
 * keeps no state of its own beyond the injected services.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.UserManagement.Abstractions;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Filters;

namespace UiPath.TestManagementHub.UserManagement.Controller
{
    [ApiExplorerSettings(IgnoreApi = true)] // Indirect API just for Internal services use
    [ApiVersionNeutral]
    [ApiController]
    [Route("api/usersessions")]
    [Authorize(Policy = RbacContants.IsAuthenticated)]
    [ProducesResponseType(400)]
    [ProducesResponseType(401)]
    [ProducesResponseType(403)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    [MaintenanceExempt]
    [EndpointSeverity(Severity.Subpar)]
    public class UserSessionController : AuthorizableControllerBase<UserSessionController>
    {
        private readonly IUserSessionService _userSessionService;
        private readonly IOperationContextAccessor _operationContextAccessor;

        /// <summary>
        /// The constructor throws ArgumentNullException for a missing session service or context
        /// accessor, so a misconfigured container fails when the controller is created rather than
        /// midway through a request.
        /// </summary>
        public UserSessionController(ILogger<UserSessionController> logger, IUserSessionService userSessionService, IOperationContextAccessor operationContextAccessor)
            : base(logger)
        {
            _userSessionService = userSessionService ?? throw new ArgumentNullException(nameof(userSessionService));
            _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
        }

        /// <summary>
        /// Returns user Id Token.
        /// </summary>
        /// <returns></returns>
        [HttpGet("idtoken")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<UserSessionDto>> GetIdToken()
        {
            // The session id comes from the authenticated request context, so callers can only
            // read their own session and cannot name another.
            var session = await _userSessionService.GetById(_operationContextAccessor.OperationContext.UserContext.UserSessionId, true);

            // Only IdToken is filled in; every other member of the returned DTO keeps its default
            // value.
            return Ok(new UserSessionDto()
            {
                IdToken = session.IdToken
            });
        }

        /// <summary>
        /// Returns user Access Token.
        /// </summary>
        /// <returns></returns>
        [HttpGet("accesstoken")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<UserSessionDto>> GetAccessToken()
        {
            var session = await _userSessionService.GetById(_operationContextAccessor.OperationContext.UserContext.UserSessionId, true);

            // The expiry is read from the request's user context rather than from the loaded
            // session.
            return Ok(new UserSessionDto()
            {
                AccessToken = session.AccessToken,
                TokenExpiry = _operationContextAccessor.OperationContext.UserContext.TokenExpiry
            });
        }

        /// <summary>
        /// Returns user session details.
        /// </summary>
        /// <returns></returns>
        [HttpGet("usersession")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<UserSessionDto>> GetUserSessionDetails()
        {
            var userContext = _operationContextAccessor.OperationContext.UserContext;
            var sessionDto = await _userSessionService.GetById(userContext.UserSessionId, true);

            // The DTO returned by the service is changed in place, so state, expiry and id reflect
            // the current request context rather than what was stored.
            sessionDto.SessionState = userContext.SessionState;
            sessionDto.TokenExpiry = userContext.TokenExpiry;
            // The Guid session id is rendered as a string to fit the DTO member.
            sessionDto.SessionId = userContext.UserSessionId.ToString();

            return Ok(sessionDto);
        }
    }
}
