/*
 * An authorization attribute that passes its permissions to the ABP MVC attribute and picks
 * default scopes from the multi-tenancy settings.
 */
using System;
using Abp.AspNetCore.Mvc.Authorization;
using Abp.Dependency;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Services.MultiTenancy;

namespace UiPath.Orchestrator.Web.Common.Authorization;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
public class UiPathApiAuthorizeAttribute : AbpMvcAuthorizeAttribute, IApiAuthorizeDescription
{
    public UiPathApiAuthorizeAttribute(params string[] permissions)
        : base(permissions)
    {
        // Read through the static IoC container: User plus Robot when AllowHostToAccessTenantApi
        // is set, otherwise User only.
        this.Scopes = IocManager.Instance.Options<MultiTenancySettings>().AllowHostToAccessTenantApi ? AllowedScopes.User | AllowedScopes.Robot : AllowedScopes.User;
    }

    public AllowedScopes Scopes { get; set; }
}
