using Abp.Domain.Entities;

namespace UiPath.Orchestrator.Core.Model.Authorization.Roles
{
    /// <summary>
    /// A role of the host (no tenant) or of a tenant; a static role comes with the installation
    /// and can't be removed.
    /// </summary>
    public class UiRole : Entity<int>, IMayHaveTenant
    {
        public UiRole()
        {
        }

        public UiRole(int? tenantId, string name, string displayName)
        {
            TenantId = tenantId;
            Name = name;
            DisplayName = displayName;
            SetNormalizedName();
        }

        public int? TenantId { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string NormalizedName { get; set; }

        public bool IsStatic { get; set; }

        /// <summary>
        /// The name as lookups compare it (upper case, culture-invariant).
        /// </summary>
        public void SetNormalizedName() => NormalizedName = Name?.ToUpperInvariant();
    }
}
