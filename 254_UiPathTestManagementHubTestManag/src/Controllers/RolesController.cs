/*
 * Exposes tenant-wide role management (listing, reading, creating, updating and deleting roles)
 * over a versioned route without a project segment. Class attributes apply to every action:
 * callers need the TM.Administration OAuth scope and the licensed-user policy, and each action
 * adds its own tenant permission. Every action first checks the CustomRoles feature flag and
 * throws a not-found exception with a feature-disabled error code when it is off, so the RBAC
 * facade is never reached in that case. Otherwise the request passes unchanged to the facade and
 * its result is wrapped in an HTTP response.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using UiPath.Platform.Rbac.DTOs;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Security;

namespace UiPath.TestManagementHub.TestManagement.Controllers
{
    [ApiVersion("2.0")]
    [Route("api/v{version:apiVersion}/roles")]
    [ApiController]
    [OAuthAuthorize("TM.Administration")]
    [ProducesResponseType(400)]
    [ProducesResponseType(401)]
    [ProducesResponseType(403)]
    [ProducesResponseType(500)]
    [EndpointSeverity(Severity.ReadEvents_Unfiltered)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    public class RolesController : AuthorizableControllerBase<RolesController>
    {
        /// <summary>
        /// Performs all role reads and writes; this controller adds only the feature gate and the
        /// response shaping.
        /// </summary>
        private readonly IRbacFacade _rbacFacade;
        /// <summary>
        /// Queried at the start of every action rather than once at construction.
        /// </summary>
        private readonly IFeatureFlagService _featureFlagService;

        public RolesController(ILogger<RolesController> logger, IRbacFacade rbacFacade, IFeatureFlagService featureFlagService) : base(logger)
        {
            _rbacFacade = rbacFacade;
            _featureFlagService = featureFlagService;
        }


        /// <summary>
        /// Returns a list of all roles
        /// </summary>
        [HttpGet]
        [HasPermissionOnTenant("Role.Read")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<System.Collections.Generic.IEnumerable<RoleDto>>> GetAllRoles([FromQuery] PagingSortingSearchRequestModel rolesQuery)
        {
            // The same guard repeats in each action; a new action added here needs it too, or it
            // would stay reachable with the feature off.
            if (!_featureFlagService.IsEnabled(Feature.CustomRoles))
            {
                // Reported as a not-found error rather than an authorization failure, so the
                // disabled feature looks like an absent resource to the client.
                throw new CustomNotFoundException(ErrorCodes.Feature_Not_Enabled_Custom_Roles);
            }

            // Paging, sorting and search options come straight from the query string;
            // AsPagingResponse turns the facade's page into the response model.
            var roles = await _rbacFacade.GetAllRolesAsync(rolesQuery);

            return Ok(roles.AsPagingResponse());
        }
        /// <summary>
        /// Returns information about a specific role(name, displayName and the permissions)
        /// </summary>
        [HttpGet("{id}")]
        [HasPermissionOnTenant("Role.Read")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        public async Task<ActionResult<RoleDto>> GetRoleData([FromRoute] Guid id)
        {
            if (!_featureFlagService.IsEnabled(Feature.CustomRoles))
            {
                throw new CustomNotFoundException(ErrorCodes.Feature_Not_Enabled_Custom_Roles);
            }

            // Lookup is by role id only; no tenant or project value is passed from this
            // controller.
            var role = await _rbacFacade.GetByIdAsync(id);

            return Ok(role);
        }

        /// <summary>
        /// Create a new Role
        /// </summary>
        [HttpPost("create")]
        [HasPermissionOnTenant("Role.Create_Edit")]
        [Produces("application/json")]
        [ProducesResponseType(201)]
        public async Task<ActionResult<RoleDto>> Create([FromBody] CreateRoleRequest createRoleRequest)
        {
            if (!_featureFlagService.IsEnabled(Feature.CustomRoles))
            {
                throw new CustomNotFoundException(ErrorCodes.Feature_Not_Enabled_Custom_Roles);
            }

            // The role returned by the facade is sent back with a 201 status through
            // CreatedAtAction.
            var role = await _rbacFacade.CreateRoleAsync(createRoleRequest);

            return CreatedAtAction(nameof(Create), role);
        }


        /// <summary>
        /// Deletes a specific Role
        /// </summary>
        [HttpDelete("{id}")]
        [HasPermissionOnTenant("Role.Delete")]
        [ProducesResponseType(204)]
        [ProducesResponseType(404)]
        public async Task<ActionResult> Delete([FromRoute] Guid id)
        {
            if (!_featureFlagService.IsEnabled(Feature.CustomRoles))
            {
                throw new CustomNotFoundException(ErrorCodes.Feature_Not_Enabled_Custom_Roles);
            }

            // Single delete answers 204 with no body, while the bulk variant below answers 200.
            await _rbacFacade.DeleteRoleAsync(id);
            return NoContent();
        }

        /// <summary>
        /// Deletes a collection of Roles
        /// </summary>
        [SwaggerOperation("Use this endpoint to delete multiple roles.", $"The number of test cases has an upper limit of {{MaxObjectCountPerRequest}} per request.", false)]
        [HttpPost("delete")]
        [HasPermissionOnTenant("Role.Delete")]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        public async Task<ActionResult> BulkDelete([FromBody] BulkDeleteRequestDto bulkDeleteRequestDto)
        {
            if (!_featureFlagService.IsEnabled(Feature.CustomRoles))
            {
                throw new CustomNotFoundException(ErrorCodes.Feature_Not_Enabled_Custom_Roles);
            }

            // The whole id collection goes to the facade in one call; the per-request upper limit
            // named in the Swagger text is not checked in this controller.
            await _rbacFacade.BulkDeleteRoleAsync(bulkDeleteRequestDto);
            return Ok();
        }

        /// <summary>
        /// Update a Role (name, displayName and the permissions)
        /// </summary>
        /// <param name="updateRoleRequest">Update Role</param>
        [HttpPut("update")]
        [HasPermissionOnTenant("Role.Create_Edit")]
        [Consumes("application/json")]
        [ProducesResponseType(204)]
        public async Task<ActionResult> Update([FromBody] UpdateRoleRequest updateRoleRequest)
        {
            if (!_featureFlagService.IsEnabled(Feature.CustomRoles))
            {
                throw new CustomNotFoundException(ErrorCodes.Feature_Not_Enabled_Custom_Roles);
            }

            // The route has no id, so which role changes is decided from the request body alone.
            await _rbacFacade.UpdateRoleAsync(updateRoleRequest);
            return NoContent();
        }
    }
}
