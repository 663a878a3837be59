/*
 * Declares role lookups by id, name and resource type, the mapping between roles and permission
 * names, and the creation, update and deletion of roles, singly or in bulk.
 */
using UiPath.Platform.Rbac.DTOs;

namespace UiPath.Platform.Rbac.Services;

public interface IRolesService
{
    Task<RoleDto> GetByNameAndResourceTypeAsync(string roleName, string resourceType);
    /// <summary>
    /// Left out, resourceType is null.
    /// </summary>
    Task<IEnumerable<RoleDto>> GetAllRoles(string resourceType = default);
    Task<IEnumerable<Guid>> GetRoleIdsWithPermissionsAsync(IEnumerable<string> permissionNames);
    Task<IEnumerable<string>> GetAllPermissionsByRoleIdsAsync(IEnumerable<Guid> roleIds);
    Task<RoleDto> GetByIdAsync(Guid roleId);
    Task<RoleDto> CreateRoleAsync(RoleDto createRoleRequestDto);
    Task<bool> CheckRoleNameExistAsync(string roleName, string resourceType);
    Task DeleteRoleAsync(Guid roleId);
    Task BulkDeleteRoleAsync(IEnumerable<Guid> roleIds);
    Task<RoleDto> UpdateRoleAsync(UpdateRoleRequestDto updateRoleRequestDto);
}
