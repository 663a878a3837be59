using Abp.Domain.Entities;

namespace UiPath.Orchestrator.Core.Model.Audit
{
    /// <summary>
    /// An audit entry: one audited action.
    /// </summary>
    public class UiAuditLog : Entity<long>
    {
    }
}
