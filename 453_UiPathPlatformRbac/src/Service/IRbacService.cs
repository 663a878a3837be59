/*
 * Contract for managing role assignments that tie a user or group to a resource, covering create,
 * update, single and bulk delete, an access check and lookups by resource, user or role name.
 */
using UiPath.Platform.Rbac.DTOs;
namespace UiPath.Platform.Rbac.Service;

public interface IRbacService
{
    Task<CreateResourceUserRoleResponseDto> CreateUserRoleForResourceAsync(CreateResourceUserRoleRequestDto resourceUserRolesCreateDto);

    Task DeleteUserRoleFromResourceAsync(DeleteResourceUserRoleDto resourceUserRolesDto);

    /// <summary>
    /// The user or group id is passed separately even though the DTO also carries UserOrGroupId.
    /// </summary>
    Task UpdateUserRoleForResourceAsync(ResourceUserRoleDto resourceUserRolesDto, Guid userOrGroupId);

    Task BulkDeleteUserRoleFromResourceAsync(IEnumerable<DeleteResourceUserRoleDto> deleteResourceUserRolesDtoEnu);

    /// <summary>
    /// The access check takes the same ResourceUserRoleDto shape used for lookups and answers with
    /// a boolean.
    /// </summary>
    Task<bool> CanUserAccessResourceAsync(ResourceUserRoleDto resourceUserRolesDto);

    Task<IEnumerable<AllUsersResourceUserRoleResponseDto>> GetAllUsersAndGroupsForResourceAsync(ResourceUserRoleDto resourceUserRolesDto);

    Task<IEnumerable<AllResourceUserRoleForUserResponseDto>> GetAllResourceUserRolesForUserAndResourceAsync(
        ResourceUserRoleDto resourceUserRolesDto);

    Task<IEnumerable<ResourceUserRoleDto>> GetEntitiesWithARoleAsync(
        IEnumerable<Guid> entityGuidList, string roleName,
        string resourceType);

    Task DeleteAllUserRolesForResource(ResourceUserRoleDto resourceUserRolesDto);
}
