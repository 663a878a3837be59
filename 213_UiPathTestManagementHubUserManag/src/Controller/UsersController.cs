using System;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.UserManagement.Abstractions.Commands;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.UserManagement.Extensions;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;

namespace UiPath.TestManagementHub.UserManagement.Controller
{
    /// <summary>
    /// Class-level attributes apply to every action: callers must be authenticated and hold the
    /// TM.Users OAuth scope, and actions add narrower checks on top.
    /// </summary>
    [ApiVersionNeutral]
    [ApiController]
    [UiAuthorize(Abstractions.RbacContants.IsAuthenticated)]
    [OAuthAuthorize("TM.Users")]
    [Route("api/users")]
    [ProducesResponseType(400)]
    [ProducesResponseType(401)]
    [ProducesResponseType(500)]
    [EndpointSeverity(Severity.Subpar)]
    public class UsersController : AuthorizableControllerBase<UsersController>
    {
        private readonly IUserService _userService;
        private readonly IOperationContextAccessor _operationContextAccessor;
        private readonly IMapper _mapper;

        public UsersController(ILogger<UsersController> logger, IUserService userService, IOperationContextAccessor operationContextAccessor, IMapper mapper) :
            base(logger)
        {
            // Constructor dependencies fail fast at construction rather than on first use.
            _userService = userService ?? throw new ArgumentNullException(nameof(userService));
            _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }


        /// <summary>
        /// Get user by ID
        /// </summary>
        /// <returns></returns>
        [HttpGet("{id}")]
        [UiAuthorize(Abstractions.RbacContants.IsAdmin)]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [Produces("application/json")]
        public async Task<ActionResult<UserDto>> GetById(Guid id)
        {
            // The user is returned as the service gives it; any not-found handling for the
            // declared 404 is left to the service.
            var user = await _userService.GetUserByIdAsync(id);
            return Ok(user);
        }

        /// <summary>
        /// Get user info by ID
        /// </summary>
        /// <returns></returns>
        [HttpGet("/api/userinfo/{id}")]
        [ApiExplorerSettings(IgnoreApi = true)] // Indirect API just for TestAutomation
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [Produces("application/json")]
        public async Task<ActionResult<UserInfoDto>> GetUserInfo(Guid id)
        {
            var userInfo = await _userService.GetUserInfoByIdAsync(id);
            return Ok(userInfo);
        }

        /// <summary>
        /// Get all users
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [UiAuthorize(Abstractions.RbacContants.IsAdmin)]
        [ProducesResponseType(200)]
        [Produces("application/json")]
        public async Task<ActionResult<PagingModel<UserDto>>> GetUsers([FromQuery] UserRequestModel userRequestModel)
        {
            // AsPagingResponse shapes the service's paging result into the response body.
            var pagingModel = await _userService.GetUsersAsync(userRequestModel);
            return Ok(pagingModel.AsPagingResponse());
        }

        /// <summary>
        /// Updates the specified user with the provided user model.
        /// </summary>
        /// <param name="id">The identifier of the user to be updated.</param>
        /// <param name="update">The updated user model containing the new user information.</param>
        /// <returns>An action result indicating the success or failure of the update operation.</returns>
        [HttpPut("{id}")]
        [UiAuthorize(Abstractions.RbacContants.IsAdmin, Abstractions.RbacContants.IsOtherUser)]
        [ProducesResponseType(204)]
        [ProducesResponseType(400)]
        [ProducesResponseType(403)]
        [ProducesResponseType(404)]
        [Produces("application/json")]
        public async Task<ActionResult<UserDto>> UpdateUser(Guid id, UpdateUserRequest update)
        {
            // The route id is set after mapping so that it always wins over any id the body might
            // carry.
            var command = _mapper.Map<Abstractions.Commands.UpdateUser>(update).UseCommandContext(_operationContextAccessor);
            // Assigned after UseCommandContext, so the command holds both the caller context and
            // the target id.
            command.Id = id;
            await _userService.UpdateAsync(command);
            return NoContent();
        }

        /// <summary>
        /// Patch an existing user (partial update)
        /// </summary>
        /// <param name="id">The identifier of the user to update.</param>
        /// <param name="patchUser">The patch operations to apply to the user.</param>
        /// <returns>An action result indicating the success or failure of the patch operation.</returns>
        [HttpPatch("{id}")]
        [UiAuthorize(Abstractions.RbacContants.IsAdmin, Abstractions.RbacContants.IsOtherUser)]
        [ProducesResponseType(204)]
        [ProducesResponseType(400)]
        [ProducesResponseType(403)]
        [ProducesResponseType(404)]
        [Produces("application/json")]
        public async Task<ActionResult<UserDto>> PatchUser(Guid id, [FromBody] JsonPatchDocument<UserDto> patchUser)
        {
            // The patch document is passed through unapplied; applying and validating the
            // operations is the service's job.
            var patch = new PatchUser()
            {
                Id = id,
                Patch = patchUser
            }.UseCommandContext(_operationContextAccessor);
            await _userService.PatchAsync(patch);
            return NoContent();
        }

        /// <summary>
        /// Record a user access request
        /// </summary>
        /// <returns></returns>
        [HttpPost("request-access")]
        [ProducesResponseType(204)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        public async Task<ActionResult> RequestAccess()
        {
            // The user id comes from the caller's own context, never from the request, so a caller
            // can only request access for themselves.
            var userId = _operationContextAccessor.OperationContext.UserContext.UserId;
            await _userService.RequestAccessAsync(userId);

            return NoContent();
        }

        /// <summary>
        /// Returns accurate information of the current logged in user
        /// </summary>
        /// <returns></returns>
        [HttpGet("/api/UserManagement/GetUserData")]
        [ProducesResponseType(200)]
        [StudioUsage]
        [Obsolete("Will be removed in future soon. Should use userdata API")]
        public async Task<ActionResult<UserLegacyDto>> GetLegacyUserDataAsync()
        {
            // Reads the signed-in user's own record, so no admin check applies here.
            var userId = _operationContextAccessor.OperationContext.UserContext.UserId;
            var userDto = await _userService.GetUserByIdAsync(userId);
            // Wraps the current DTO in the legacy shape that older clients expect.
            return Ok(new UserLegacyDto(userDto));
        }
    }
}
