using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Core.Model
{
    /// <summary>
    /// A trigger that starts a process on a schedule.
    /// </summary>
    public class UiProcessSchedule : FullAuditedEntity<long>
    {
    }
}
