using Abp.Domain.Entities;

namespace UiPath.Orchestrator.Core.Model.Audit
{
    /// <summary>
    /// An entity changed by an audited action.
    /// </summary>
    public class UiAuditLogEntity : Entity<long>
    {
    }
}
