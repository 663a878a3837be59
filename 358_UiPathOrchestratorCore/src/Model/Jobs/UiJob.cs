using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Core.Model.Jobs
{
    /// <summary>
    /// One run of a process.
    /// </summary>
    public class UiJob : FullAuditedEntity<long>
    {
    }
}
