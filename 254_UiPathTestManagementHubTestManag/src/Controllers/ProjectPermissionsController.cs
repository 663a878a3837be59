/*
 * Manages the users and roles of one project under a project route: it lists users with their
 * roles, assigns, edits and deletes role assignments, transfers ownership, and lists roles and
 * permissions. Every action carries a project permission attribute. All of them require
 * ProjectSettings.CRUD except the permissions query, which needs only Project.Read. Write actions
 * copy the route projectId onto the request body before calling the permission service, so the
 * service always sees the route's project.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.Platform.Rbac.DTOs;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Security;

namespace UiPath.TestManagementHub.TestManagement.Controllers
{
    /// <summary>
    /// The class-level attributes require a user and the TM.Projects OAuth scope. The write actions
    /// and the roles list also require a licensed user.
    /// </summary>
    [ApiVersion("2.0")]
    [Route("api/v{version:apiVersion}/{projectId}/permissions/project")]
    [ApiController]
    [UiAuthorize(TMHPolicies.TmhPolicyIsUser)]
    [OAuthAuthorize("TM.Projects")]
    [ProducesResponseType(400)]
    [ProducesResponseType(401)]
    [ProducesResponseType(403)]
    [ProducesResponseType(500)]
    [EndpointSeverity(Severity.Info, true)]
    public class ProjectPermissionsController: AuthorizableControllerBase<ProjectPermissionsController>
    {
        private readonly IProjectPermissionService _projectPermissionService;
        public ProjectPermissionsController(ILogger<ProjectPermissionsController> logger, IProjectPermissionService projectPermissionService, IOperationContextAccessor operationContextAccessor, IMapper mapper)
            : base(logger)
        {
             // Construction fails with ArgumentNullException when the permission service is null.
             _projectPermissionService = projectPermissionService ?? throw new ArgumentNullException(nameof(projectPermissionService));
        }

        [HttpGet]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [HasPermissionOnProject("ProjectSettings.CRUD")]
        public async Task<ActionResult<ProjectPermissionDto>> GetByProjectId(Guid projectId,
            [FromQuery] PagingSortingSearchRequestModel projectsQuery)
        {
            // Paging, sorting and search options are passed to the service as received, and the
            // returned page is wrapped by AsPagingResponse.
            var projectDto = await _projectPermissionService.GetUserListWithRolesAsync(projectId, projectsQuery);
            return Ok(projectDto.AsPagingResponse());
        }

        [HttpPost("assignRoles")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(201)]
        [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
        [HasPermissionOnProject("ProjectSettings.CRUD")]
        public async Task<ActionResult<ProjectDto>> Assign(Guid projectId, [FromBody] AssignRolesToUsersRequest assignRolesToUsersRequest)
        {
            // This overwrites any projectId in the body, so roles are assigned in the project
            // named by the route.
            assignRolesToUsersRequest.ProjectId = projectId;
            var response = await _projectPermissionService.AssignRolesAsync(assignRolesToUsersRequest);
            // The response is a 201 whose location refers back to this same action, with the
            // service result as the body.
            return CreatedAtAction(nameof(Assign), response);
        }

        [HttpPost("editRoles")]
        [Consumes("application/json")]
        [ProducesResponseType(204)]
        [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
        [HasPermissionOnProject("ProjectSettings.CRUD")]
        public async Task<IActionResult> Edit(Guid projectId, [FromBody] EditRolesUserRequest editRolesUserRequest)
        {
            // As in Assign, the route project replaces any project in the body before the edit.
            editRolesUserRequest.ProjectId = projectId;
            await _projectPermissionService.EditUserRolesAsync(editRolesUserRequest);
            return NoContent();
        }

        [HttpPost("delete")]
        [Consumes("application/json")]
        [ProducesResponseType(204)]
        [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
        [HasPermissionOnProject("ProjectSettings.CRUD")]
        public async Task<ActionResult<ProjectDto>> Delete(Guid projectId, [FromBody] DeleteProjectPermissionsRequest deleteProjectPermissionsRequest)
        {
            // The deletion request is bound to the route project before the service removes the
            // listed permissions.
            deleteProjectPermissionsRequest.ProjectId = projectId;

            await _projectPermissionService.DeletePermissionsAsync(deleteProjectPermissionsRequest);
            return NoContent();
        }

        [HttpPost("transferOwnership")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(201)]
        [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
        [HasPermissionOnProject("ProjectSettings.CRUD")]
        public async Task<ActionResult<ProjectDto>> TransferOwnership(Guid projectId, [FromBody] TransferOwnershipRequest transferOwnershipRequest)
        {
            // The route project replaces any project in the body, so ownership moves within the
            // project named by the route.
            transferOwnershipRequest.ProjectId = projectId;

            await _projectPermissionService.TransferProjectOwnerAsync(transferOwnershipRequest);
            return Ok();
        }

        [HttpGet("roles")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
        [HasPermissionOnProject("ProjectSettings.CRUD")]
        public async Task<ActionResult<IEnumerable<RoleDto>>> GetAllRoles()
        {
            // The method takes no projectId, so the roles returned are not filtered by project
            // here.
            var roles = await _projectPermissionService.GetAllRolesAsync();
            return Ok(roles);
        }

        [HttpGet("userPermissions")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [HasPermissionOnProject("Project.Read")]
        public async Task<ActionResult<IEnumerable<string>>> GetUserPermissionByProjectId(Guid projectId)
        {
            // Returns the permission strings the service reports for this project. Unlike the
            // other actions it requires only Project.Read.
            var userPermissions = await _projectPermissionService.GetUserPermissionsByProjectIdAsync(projectId);
            return Ok(userPermissions);
        }
    }
}
