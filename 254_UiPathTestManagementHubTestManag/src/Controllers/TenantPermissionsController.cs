/*
 * Serves tenant-level role administration: listing users with their roles, assigning, editing and
 * deleting role assignments, listing roles, and returning the caller's own permissions. Every
 * action passes its input straight to the tenant permission service and wraps the result in an
 * HTTP response, so all business rules live in that service. Access is checked first by the
 * class-level OAuth scope and the TenantLevelRbac feature flag. Each action then adds a UI policy
 * and, for most actions, a tenant permission check.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.Platform.Rbac.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/permissions/tenant")]
[ApiController]
[OAuthAuthorize("TM.Administration")]
[ProducesResponseType(StatusCodes.Status400BadRequest)]
[ProducesResponseType(StatusCodes.Status401Unauthorized)]
[ProducesResponseType(StatusCodes.Status403Forbidden)]
[ProducesResponseType(StatusCodes.Status500InternalServerError)]
[FeatureEnabled("TenantLevelRbac")]
[EndpointSeverity(UiPath.TestManagementHub.Common.Enums.Severity.Info, executeAction: false)]
public class TenantPermissionsController : AuthorizableControllerBase<TenantPermissionsController>
{
    private readonly ITenantPermissionService _tenantPermissionService;

    public TenantPermissionsController(ILogger<TenantPermissionsController> logger, ITenantPermissionService tenantPermissionService) : base(logger)
    {
        _tenantPermissionService = tenantPermissionService;
    }

    /// <summary>
    /// Paging, sorting and search values arrive in the query string and are bound into the request
    /// model. The page the service returns is converted with AsPagingResponse before it is sent
    /// back.
    /// </summary>
    [HttpGet]
    [UiAuthorize("IsLicensedUser")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [HasPermissionOnTenant("Role.Assign")]
    public async Task<ActionResult<PagingModelDto<TenantPermissionDto>>> GetUserListWithRoles([FromQuery] PagingSortingSearchRequestModel query)
    {
        var tenantPermissionDto = await _tenantPermissionService.GetUserListWithRolesAsync(query);
        return Ok(tenantPermissionDto.AsPagingResponse());
    }

    /// <summary>
    /// Assignment returns a result body with 200, unlike edit and delete below, which return 204
    /// with no body.
    /// </summary>
    [HttpPost("assignRoles")]
    [UiAuthorize("IsLicensedUser")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [HasPermissionOnTenant("Role.Assign")]
    public async Task<ActionResult<AssignRoleResultDto>> Assign([FromBody] AssignTenantRolesToUsersRequest assignTenantRolesToUsersRequest)
    {
        var result = await _tenantPermissionService.AssignRolesAsync(assignTenantRolesToUsersRequest);
        
        return Ok(result);
    }

    [HttpPost("editRoles")]
    [UiAuthorize("IsLicensedUser")]
    [Consumes("application/json")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [HasPermissionOnTenant("Role.Assign")]
    public async Task<IActionResult> Edit([FromBody] EditTenantRolesUserRequest editTenantRolesUserRequest)
    {
        await _tenantPermissionService.EditUserRolesAsync(editTenantRolesUserRequest);

        return NoContent();
    }

    [HttpPost("delete")]
    [UiAuthorize("IsLicensedUser")]
    [Consumes("application/json")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [HasPermissionOnTenant("Role.Assign")]
    public async Task<IActionResult> Delete([FromBody] DeleteTenantPermissionsRequest deleteTenantPermissionsRequest)
    {
        await _tenantPermissionService.DeletePermissionsAsync(deleteTenantPermissionsRequest);

        return NoContent();
    }
    
    
    /// <summary>
    /// Reading roles needs only Role.Read, whereas the user list and every change above need
    /// Role.Assign.
    /// </summary>
    [HttpGet("roles")]
    [UiAuthorize("IsLicensedUser")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [HasPermissionOnTenant("Role.Read")]
    public async Task<ActionResult<IEnumerable<RoleDto>>> GetAllRoles()
    {
        var roles = await _tenantPermissionService.GetAllRolesAsync();
        return Ok(roles);
    }

    /// <summary>
    /// This action has no tenant permission attribute and uses the IsUser policy instead of
    /// IsLicensedUser. Any caller who passes the class-level checks can therefore query it. The
    /// action takes no arguments, so the service call must work out the tenant and the user itself.
    /// </summary>
    [HttpGet("userPermissions")]
    [UiAuthorize("IsUser")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public async Task<ActionResult<IEnumerable<string>>> GetUserPermissionsByTenantId()
    {
        var userPermissions = await _tenantPermissionService.GetUserPermissionsByTenantIdAsync();
        return Ok(userPermissions);
    }
}
