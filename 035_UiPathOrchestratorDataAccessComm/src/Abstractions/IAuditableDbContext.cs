using System.Collections.Generic;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.DataAccess.Common.Abstractions
{
    /// <summary>
    /// A context that records audit entries for rows written by bulk statements, which bypass the
    /// change tracker.
    /// </summary>
    public interface IAuditableDbContext
    {
        void PushToAudit<TEntity>(IEnumerable<TEntity> entities, AuditAction action);
    }
}
