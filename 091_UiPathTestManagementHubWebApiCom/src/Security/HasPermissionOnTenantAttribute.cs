/*
 * Requires the given permission on the Tenant resource. With a null key name and
 * ResourceKeySource.RbacContext, the resource comes from the RBAC context rather than the request.
 * A null permission throws.
 */
using System;
using UiPath.Platform.Rbac.Attributes;
using UiPath.Platform.Rbac.Enums;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.WebApiCommon.Security;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
public class HasPermissionOnTenantAttribute : HasAnyPermissionsAttribute
{
    public HasPermissionOnTenantAttribute(string permission)
        : base(RoleResourceType.Tenant.ToString(), null, ResourceKeySource.RbacContext, new[] { permission ?? throw new ArgumentNullException(nameof(permission)) })
    {
    }
}
