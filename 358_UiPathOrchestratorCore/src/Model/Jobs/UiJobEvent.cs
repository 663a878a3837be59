using Abp.Domain.Entities;

namespace UiPath.Orchestrator.Core.Model.Jobs
{
    /// <summary>
    /// A tenant's job event row; its id grows with each new event.
    /// </summary>
    public class UiJobEvent : Entity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }
    }
}
