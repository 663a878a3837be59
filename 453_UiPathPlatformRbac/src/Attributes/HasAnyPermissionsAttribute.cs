/*
 * Lets a controller or action require any of the listed permissions; blank entries are dropped
 * before the cleaned list reaches RbacAttribute, so the filter checks permissions, not roles.
 */
using UiPath.Platform.Rbac.Enums;
using UiPath.Platform.Rbac.Security;

namespace UiPath.Platform.Rbac.Attributes;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class HasAnyPermissionsAttribute : RbacAttribute
{
    public HasAnyPermissionsAttribute(string resourceType, string resourceKeyName,
        ResourceKeySource resourceKeySource = ResourceKeySource.Route,
        params string[] permissions) //has Permissions algo will be used
        : base(resourceType, resourceKeyName, resourceKeySource, ValidateAndGetPermissions(permissions))
    {
    }

    private static string[] ValidateAndGetPermissions(string[] permissions)
    {
        // Throws ArgumentNullException even for a non-null array, such as ["", " "], when every
        // entry is blank.
        if (permissions == null || !permissions.Where(p => !string.IsNullOrWhiteSpace(p)).Any())
        {
            throw new ArgumentNullException(nameof(permissions));
        }

        return permissions.Where(p => !string.IsNullOrWhiteSpace(p)).ToArray();
    }
}
