/*
 * Picks an access validator by whether permissions (true) or roles (false) are checked.
 */
using UiPath.Platform.Rbac.DTOs;

namespace UiPath.Platform.Rbac.Services;

public delegate IAccessValidator AccessValidatorResolver(bool validateWithPermission);

public interface IAccessValidator
{
    Task<bool> CanUserAccessResourceAsync(ResourceUserDto userResource, string[] rolesOrPermissions);
}
