/*
 * Packs attribute arguments into an RbacValidationRequest and passes it to ASP.NET Core's
 * TypeFilterAttribute. For each use, that attribute builds an RbacFilter, handing in the request
 * as a constructor argument and resolving the other parameters from dependency injection.
 */
using Microsoft.AspNetCore.Mvc;
using UiPath.Platform.Rbac.DTOs;
using UiPath.Platform.Rbac.Enums;

namespace UiPath.Platform.Rbac.Security;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class RbacAttribute : TypeFilterAttribute
{
    public RbacAttribute(string resourceType, string resourceKeyName,
        ResourceKeySource resourceKeySource = ResourceKeySource.Route,
        string[] permissions = default,
        bool checkForAllRoles = false,
        params string[] roles)
        : base(typeof(RbacFilter))
    {
        var rbacValidationRequest = new RbacValidationRequest
        {
            ResourceType = resourceType,
            ResourceKeySource = resourceKeySource,
            ResourceKeyName = resourceKeyName,
            CheckForAllRoles = checkForAllRoles,
            Roles = roles,
            Permissions = permissions
        };
        // The request must be the only argument, since RbacFilter's remaining parameters come from
        // dependency injection.
        Arguments = new object[] { rbacValidationRequest };
    }

    /// <summary>
    /// Permission-only form: it passes no roles and sets checkForAllRoles to false.
    /// </summary>
    public RbacAttribute(string resourceType, string resourceKeyName,
        ResourceKeySource resourceKeySource = ResourceKeySource.Route,
        params string[] permissions)
        : this(resourceType, resourceKeyName, resourceKeySource, permissions, false, [])
    {
    }
}
