using UiPath.Platform.Rbac.DTOs;
namespace UiPath.Platform.Rbac.Service;

/// <summary>
/// Roles are looked up by name, because request DTOs carry RoleName and not RoleId.
/// </summary>
public interface IRolesService
{
    /// <summary>
    /// Method for selecting by Role name and not id.
    /// </summary>
    /// <returns>RoleDto</returns>
    Task<RoleDto> GetByNameAsync(string roleName);

    /// <summary>
    /// Method which returns all the Roles existing.
    /// </summary>
    /// <returns>RoleDto</returns>
    Task<IEnumerable<RoleDto>> GetAllRoles();
}
