/*
 * Registers the application's static roles: an Administrator role on each side of multitenancy,
 * and a Robot role.
 */
using Abp.MultiTenancy;
using Abp.Zero.Configuration;

namespace UiPath.Orchestrator.Core.Services.Authorization.Roles
{
    /// <summary>
    /// Application's authorization role configuration.
    /// Used by both tenant and host side.
    /// </summary>
    public static class AppRoleConfig
    {
        public static void Configure(IRoleManagementConfig roleManagementConfig)
        {
            // The same role name is added twice with different sides, so host and tenant each get
            // their own Administrator definition.
            roleManagementConfig.StaticRoles.Add(
                 new StaticRoleDefinition(
                     "Administrator",
                     MultiTenancySides.Host
                     )
             );

            roleManagementConfig.StaticRoles.Add(
                 new StaticRoleDefinition(
                     "Administrator",
                     MultiTenancySides.Tenant
                     )
             );

            // Robot is defined only for the tenant side. The host has no static Robot role.
            roleManagementConfig.StaticRoles.Add(
                new StaticRoleDefinition(
                    "Robot",
                    MultiTenancySides.Tenant
                )
            );
        }
    }
}
