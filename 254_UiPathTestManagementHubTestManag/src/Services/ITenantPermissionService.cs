/*
 * Declares tenant-level role management in the same shape as IProjectPermissionService but with no
 * project id. It assigns, edits and deletes user roles, gives a paged user list with roles, and
 * lists roles and the permission strings for the tenant.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Platform.Rbac.DTOs;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Services;

public interface ITenantPermissionService
{
    /// <summary>
    /// Returns an AssignRoleResultDto rather than the dictionary that the project-level
    /// AssignRolesAsync returns.
    /// </summary>
    Task<AssignRoleResultDto> AssignRolesAsync(AssignTenantRolesToUsersRequest assignTenantRolesToUsersRequest);

    Task EditUserRolesAsync(EditTenantRolesUserRequest editTenantRolesUserRequest);

    Task<PagingModel<TenantPermissionDto>> GetUserListWithRolesAsync(PagingSortingSearchRequestModel requestModel);

    Task DeletePermissionsAsync(DeleteTenantPermissionsRequest deleteTenantPermissionsRequest);

    Task<IEnumerable<RoleDto>> GetAllRolesAsync();

    Task<IEnumerable<string>> GetUserPermissionsByTenantIdAsync();
}
