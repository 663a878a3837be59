/*
 * Registers the static roles with ABP role management: Administrator on the host side, and
 * Administrator and Robot on the tenant side.
 */
using Abp.MultiTenancy;
using Abp.Zero.Configuration;

namespace UiPath.Core.Services.Authorization.Roles
{
    public static class AppRoleConfig
    {
        public static void Configure(IRoleManagementConfig roleManagementConfig)
        {
            roleManagementConfig.StaticRoles.Add(new StaticRoleDefinition("Administrator", MultiTenancySides.Host));
            roleManagementConfig.StaticRoles.Add(new StaticRoleDefinition("Administrator", MultiTenancySides.Tenant));
            roleManagementConfig.StaticRoles.Add(new StaticRoleDefinition("Robot", MultiTenancySides.Tenant));
        }
    }
}
