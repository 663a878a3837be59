/*
 * Declares project-level access control. It assigns, edits and deletes user roles and gives paged
 * user lists with roles. It looks up, sets and transfers project owners and checks ownership and
 * accessibility. It also lists roles, permission strings and the projects the current user can
 * reach.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Platform.Rbac.DTOs;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Services;

public interface IProjectPermissionService
{
    /// <summary>
    /// Returns a Guid-to-string dictionary rather than DTOs.
    /// </summary>
    Task<IDictionary<Guid, string>> AssignRolesAsync(AssignRolesToUsersRequest assignRolesToUsersRequest);

    Task EditUserRolesAsync(EditRolesUserRequest editRolesUserRequest);

    Task<PagingModel<ProjectPermissionDto>> GetUserListWithRolesAsync(Guid projectId, PagingSortingSearchRequestModel requestModel);

    Task DeletePermissionsAsync(DeleteProjectPermissionsRequest deleteProjectPermissionsRequest);

    Task DeleteByProjectIdAsync(Guid projectId);

    Task<IEnumerable<Guid>> GetProjectsAccessibleByCurrentUserAsync();

    Task<IDictionary<Guid, DirectoryUserDto>> GetProjectOwnersAsync(IEnumerable<Guid> projectIds);

    /// <summary>
    /// userId is optional and defaults to null when omitted.
    /// </summary>
    Task SetProjectOwnerAsync(Guid projectId, Guid? userId = null);

    Task TransferProjectOwnerAsync(TransferOwnershipRequest transferOwnershipRequest);

    /// <summary>
    /// identityProviderId defaults to null, as it does on IsProjectAccessible.
    /// </summary>
    Task<bool> IsProjectOwnerAsync(Guid projectId, Guid? identityProviderId = null);

    Task<bool> IsProjectAccessible(Guid projectId, Guid? identityProviderId = null);

    Task<IEnumerable<RoleDto>> GetAllRolesAsync();

    Task<IEnumerable<string>> GetUserPermissionsByProjectIdAsync(Guid projectId);
}
