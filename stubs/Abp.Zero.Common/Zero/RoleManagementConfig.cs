// Stand-in for the module-zero library of the application framework (not served here): the static
// roles that the module creates for the host and for each tenant.
using System.Collections.Generic;
using Abp.MultiTenancy;

namespace Abp.Zero.Configuration
{
    public interface IRoleManagementConfig
    {
        List<StaticRoleDefinition> StaticRoles { get; }
    }

    public class RoleManagementConfig : IRoleManagementConfig
    {
        public List<StaticRoleDefinition> StaticRoles { get; } = new List<StaticRoleDefinition>();
    }

    public class StaticRoleDefinition
    {
        public StaticRoleDefinition(string roleName, MultiTenancySides side)
        {
            RoleName = roleName;
            Side = side;
        }

        public string RoleName { get; }

        public MultiTenancySides Side { get; }
    }
}
