using Abp.Domain.Entities;

namespace UiPath.Orchestrator.Core.Model.MultiTenancy
{
    /// <summary>
    /// A tenant of the orchestrator; Key is its global id, which the identity service and stores
    /// outside the database know it by.
    /// </summary>
    public class UiTenant : Entity<int>, IPassivable
    {
        public string Name { get; set; }

        public string TenancyName { get; set; }

        public string Key { get; set; }

        public bool IsActive { get; set; } = true;
    }
}
