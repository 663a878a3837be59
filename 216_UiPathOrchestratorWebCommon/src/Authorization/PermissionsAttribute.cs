using System;
using Abp.AspNetCore.Mvc.Authorization;

namespace UiPath.Orchestrator.Web.Common.Authorization;

/// <summary>
/// The permissions that an API demands of a signed-in caller (any of them, unless
/// RequireAllPermissions), and where they may be held.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
public class PermissionsAttribute : AbpMvcAuthorizeAttribute, IApiAuthorizeDescription
{
    public PermissionsAttribute(params string[] permissions)
        : base(permissions)
    {
    }

    public AllowedScopes Scopes { get; set; }
}
