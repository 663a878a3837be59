using System;
using Abp.AspNetCore.Mvc.Authorization;

namespace UiPath.Orchestrator.Web.Common.Authorization;

/// <summary>
/// The permissions an action demands of the signed-in caller; the framework's authorization filter
/// checks them.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
public class PermissionsAttribute : AbpMvcAuthorizeAttribute, IApiAuthorizeDescription
{
    public PermissionsAttribute(params string[] permissions)
        : base(permissions)
    {
    }

    public AllowedScopes Scopes { get; set; } = AllowedScopes.User;
}
