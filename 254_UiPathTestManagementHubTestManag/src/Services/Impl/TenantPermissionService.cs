/*
 * Tenant-scoped role management: each operation goes to the generic permission base with the
 * current TenantId as the resource id. Role assignment turns the failed user identifiers into
 * display names. Listing supplies a mapping that merges one user's several role rows into a single
 * DTO.
 */
using UiPath.Platform.Rbac.DTOs;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

[UnitOfWork(readOnly: true)]
public class TenantPermissionService : PermissionService<TenantPermissionDto>, ITenantPermissionService
{
    public TenantPermissionService(
        IDbContextProvider<TestManagementDbContext> dbContextProvider,
        IServiceUtilities<TenantPermissionService> serviceUtilities,
        IServiceProvider serviceProvider)
        : base(dbContextProvider, serviceUtilities, serviceProvider)
    {
    }

    public override string ResourceType => RoleResourceType.Tenant.ToString();

    public async Task<AssignRoleResultDto> AssignRolesAsync(AssignTenantRolesToUsersRequest assignTenantRolesToUsersRequest)
    {
        // Users whose Identifier appears as a key in this result count as failed. For example, if
        // three users are sent and only the second one's identifier is a key, the list holds just
        // that user's DisplayName.
        var result = await AssignRolesAsync(assignTenantRolesToUsersRequest, TenantId);

        var failedAssignments = assignTenantRolesToUsersRequest.DirectoryUsers
            .Where(user => result.ContainsKey(user.Identifier))
            .Select(user => user.DisplayName)
            .ToList();

        return new AssignRoleResultDto { FailedAssignments = failedAssignments };
    }

    public Task EditUserRolesAsync(EditTenantRolesUserRequest editTenantRolesUserRequest)
    {
        return EditUserRolesAsync(editTenantRolesUserRequest, TenantId);
    }

    public Task DeletePermissionsAsync(DeleteTenantPermissionsRequest deleteTenantPermissionsRequest)
    {
        // The filter passed here accepts every candidate, so no extra restriction applies at
        // tenant level.
        return DeletePermissionsAsync(deleteTenantPermissionsRequest, TenantId, _ => true);
    }

    public Task<PagingModel<TenantPermissionDto>> GetUserListWithRolesAsync(PagingSortingSearchRequestModel requestModel)
    {
        return GetUserListWithRolesAsync(
            TenantId,
            requestModel,
            MappingLogic);
    }

    public Task<IEnumerable<string>> GetUserPermissionsByTenantIdAsync()
    {
        return GetUserPermissionsByResourceIdAsync(TenantId);
    }

    /// <summary>
    /// Receives all role rows for one user, and the list must not be empty, since indexing [0] and
    /// Max both throw on an empty list. Rows (Admin, Created t10) and (Viewer, Created t30) give
    /// Roles [Admin, Viewer] and LastUpdated t30, with the other fields taken from the first row.
    /// </summary>
    private TenantPermissionDto MappingLogic(List<AllUsersResourceUserRoleResponseDto> resourcePermissionList, UserDto userInfo)
    {
        var resourcePermission = _mapper.Map<TenantPermissionDto>(resourcePermissionList[0]);
        resourcePermission.Roles = resourcePermissionList.Select(x => x.RoleName).ToArray();
        resourcePermission.LastUpdated = resourcePermissionList.Select(x => x.Created).Max();
        resourcePermission.User = _mapper.Map<DirectoryUserDto>(userInfo);
        return resourcePermission;
    }
}
