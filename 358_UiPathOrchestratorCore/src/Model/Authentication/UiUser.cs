using Abp.Domain.Entities;

namespace UiPath.Orchestrator.Core.Model.Authentication
{
    /// <summary>
    /// A user of the orchestrator; a host user has no tenant.
    /// </summary>
    public class UiUser : Entity<long>, IMayHaveTenant
    {
        public int? TenantId { get; set; }

        public string EmailAddress { get; set; }
    }
}
