/*
 * Role entity for the ABP authorization module, tied to UiUser, that adds a free-text Groups
 * string; its constructors only pass tenant id, name and display name on to AbpRole.
 */
using Abp.Authorization.Roles;
using UiPath.Core.Model.Users;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Core.Model.Authorization.Roles
{
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used for deserialization")]
    public class UiRole : AbpRole<UiUser>
    {
        public string Groups { get; set; }

        public UiRole() : base() { }

        public UiRole(int? tenantId, string displayName)
            : base(tenantId, displayName)
        {

        }

        public UiRole(int? tenantId, string name, string displayName)
            : base(tenantId, name, displayName)
        {
        }

    }
}
