/*
 * Attributes that require the listed permission on the Project resource. The project key is read
 * from the route value projectId unless the caller names another key or source.
 */
using System;
using UiPath.Platform.Rbac.Attributes;
using UiPath.Platform.Rbac.Enums;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.WebApiCommon.Security;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
public class HasPermissionOnProjectAttribute : HasAnyPermissionsAttribute
{
    /// <summary>
    /// A null permission throws ArgumentNullException when the attribute is constructed, which
    /// happens when it is read through reflection.
    /// </summary>
    public HasPermissionOnProjectAttribute(string permission)
        : base(ObjectType.Project.ToString(), "projectId", ResourceKeySource.Route, new[] { permission ?? throw new ArgumentNullException(nameof(permission)) })
    {
    }

    /// <summary>
    /// Unlike the other two constructors, this one allows a null permission and passes it on as a
    /// one-element array holding null.
    /// </summary>
    public HasPermissionOnProjectAttribute(
        string resourceKeyName = "projectId",
        ResourceKeySource resourceKeySource = ResourceKeySource.Route,
        string permission = null)
        : base(ObjectType.Project.ToString(), resourceKeyName, resourceKeySource, new[] { permission })
    {
    }

    public HasPermissionOnProjectAttribute(string resourceKeyName, string permission)
        : base(ObjectType.Project.ToString(), resourceKeyName, ResourceKeySource.Route, new[] { permission ?? throw new ArgumentNullException(nameof(permission)) })
    {
    }
}
