using Abp.Domain.Entities;

namespace UiPath.Orchestrator.Core.Model.License
{
    /// <summary>
    /// A tenant's robot license event row; its id grows with each new event.
    /// </summary>
    public class UiRobotLicenseLog : Entity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }
    }
}
