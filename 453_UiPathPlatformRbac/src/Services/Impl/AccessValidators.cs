using UiPath.Platform.Rbac.DTOs;

namespace UiPath.Platform.Rbac.Services.Impl;

/// <summary>
///     Generic base class for access validation
/// </summary>
public abstract class AccessValidator : IAccessValidator
{
    /// <summary>
    /// Set in the constructor; derived validators make their access calls through it.
    /// </summary>
    protected IRbacService _rbacService;

    /// <summary>
    ///     Constructor
    /// </summary>
    public AccessValidator(IRbacService rbacService)
    {
        _rbacService = rbacService;
    }

    /// <summary>
    /// Returns true when access is granted; each subclass reads rolesOrPermissions in its own way.
    /// </summary>
    public abstract Task<bool> CanUserAccessResourceAsync(ResourceUserDto userResource, string[] rolesOrPermissions);
}

/// <summary>
///     Validates that user has the first of the given roles
/// </summary>
public class HasRoleValidator : AccessValidator
{
    /// <summary>
    ///     Constructor
    /// </summary>
    public HasRoleValidator(IRbacService rbacService) : base(rbacService)
    {
    }

    /// <summary>
    ///     Access Validation method by role
    /// </summary>
    /// <param name="userResource"></param>
    /// <param name="roles"></param>
    /// <returns></returns>
    public override Task<bool> CanUserAccessResourceAsync(ResourceUserDto userResource, string[] roles)
    {
        // Only roles[0] is checked and any later roles are ignored; an empty array throws
        // IndexOutOfRangeException.
        var userResourceRoleDto = new ResourceUserRoleDto
        {
            ResourceType = userResource.ResourceType,
            ResourceId = userResource.ResourceId,
            UserOrGroupId = userResource.UserOrGroupId,
            TenantId = userResource.TenantId,
            RoleName = roles[0]
        };

        // Returns the service task directly, with no extra async state machine.
        return _rbacService.CanUserAccessResourceAsync(userResourceRoleDto);
    }
}

/// <summary>
///     Validates user access by the given permissions
/// </summary>
public class HasAnyPermissionsValidator : AccessValidator
{
    /// <summary>
    ///     Constructor
    /// </summary>
    public HasAnyPermissionsValidator(IRbacService rbacService) : base(rbacService)
    {
    }

    /// <summary>
    /// Access Validation method
    /// </summary>
    /// <param name="userResource"></param>
    /// <param name="permissions"></param>
    /// <returns></returns>
    public override Task<bool> CanUserAccessResourceAsync(ResourceUserDto userResource, string[] permissions)
    {
        // The whole permissions array is passed on, and the service decides how "any" is matched.
        var userResourcePermissionsDto = new ResourceUserPermissionsDto
        {
            ResourceType = userResource.ResourceType,
            ResourceId = userResource.ResourceId,
            UserOrGroupId = userResource.UserOrGroupId,
            TenantId = userResource.TenantId,
            Permissions = permissions
        };

        return _rbacService.CanUserAccessResourceAsync(userResourcePermissionsDto);
    }
}
