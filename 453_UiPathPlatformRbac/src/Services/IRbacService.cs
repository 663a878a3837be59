/*
 * Declares operations that grant, check, list and remove role assignments of users or groups on
 * resources, each described by a DTO. Creation takes one or several roles. Deletion comes in
 * single and bulk forms and removes either one role assignment or a user from a resource.
 */
using UiPath.Platform.Rbac.DTOs;

namespace UiPath.Platform.Rbac.Services;
public interface IRbacService
{
    Task<CreateResourceUserRoleResponseDto> CreateUserRoleForResourceAsync(CreateResourceUserRoleRequestDto resourceUserRolesCreateDto);
    Task<CreateResourceUserRolesResponseDto> CreateUserRolesForResourceAsync(CreateResourceUserRolesRequestDto createResourceUserRolesRequestDto);
    Task DeleteUserRoleFromResourceAsync(DeleteResourceUserRoleDto resourceUserRolesDto);
    Task BulkDeleteUserRoleFromResourceAsync(IEnumerable<DeleteResourceUserRoleDto> deleteResourceUserRolesDtoEnu);
    /// <summary>
    /// The access check is overloaded on the DTO type, one for a role-based request and one for a
    /// permission-based request.
    /// </summary>
    Task<bool> CanUserAccessResourceAsync(ResourceUserRoleDto resourceUserRolesDto);
    Task<bool> CanUserAccessResourceAsync(ResourceUserPermissionsDto resourceUserPermissionsDto);
    Task<IEnumerable<AllUsersResourceUserRoleResponseDto>> GetAllUsersAndGroupsForResourceAsync(ResourceUserRoleDto resourceUserRolesDto);
    Task<IEnumerable<AllResourceUserRoleForUserResponseDto>> GetAllResourceUserRolesForUserAndResourceAsync(ResourceUserRoleDto resourceUserRolesDto);
    Task<IEnumerable<ResourceUserRoleDto>> GetEntitiesWithARoleAsync(IEnumerable<Guid> entityGuidList, string roleName, string resourceType);
    /// <summary>
    /// Returns permission names, not roles, for the user on the resource.
    /// </summary>
    Task<IEnumerable<string>> GetUserPermissions(ResourceUserDto resourceUserRolesDto);
    Task DeleteAllUserRolesForResource(ResourceUserRoleDto resourceUserRolesDto);
    Task<IEnumerable<AllUsersResourceUserRoleResponseDto>> GetAllUsersAndGroupsByResourceAndUserOrGroupIdAsync(ResourceUserRoleDto resourceUserRolesDto);
    Task DeleteUserFromResourceAsync(DeleteResourceUserDto resourceUserDto);
    Task BulkDeleteUserFromResourceAsync(IEnumerable<DeleteResourceUserDto> deleteResourceUsersDtoEnu);
}
