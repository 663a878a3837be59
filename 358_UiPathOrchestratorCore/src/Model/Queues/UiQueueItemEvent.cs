using Abp.Domain.Entities;

namespace UiPath.Orchestrator.Core.Model.Queues
{
    /// <summary>
    /// A tenant's queue-item event row; its id grows with each new event.
    /// </summary>
    public class UiQueueItemEvent : Entity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }
    }
}
