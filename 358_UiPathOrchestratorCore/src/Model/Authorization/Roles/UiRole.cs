using Abp.Domain.Entities;

namespace UiPath.Orchestrator.Core.Model.Authorization.Roles
{
    /// <summary>
    /// A role of the host (no tenant) or of a tenant.
    /// </summary>
    public class UiRole : Entity<int>, IMayHaveTenant
    {
        public int? TenantId { get; set; }

        public string Name { get; set; }
    }
}
