/*
 * Collects audit entries, given directly or built from entities with an optional action, and saves
 * them through CommitAsync, the only asynchronous member.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Audit.Configuration;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Audit
{
    public interface IAuditor
    {
        string Id { get; }

        IAuditorConfiguration Configuration { get; }

        AuditorInfo Info { get; }

        void Begin();

        void InsertEntries(IEnumerable<AuditorEntry> entries);

        void InsertEntry(AuditorEntry entry);

        void InsertEntries<TEntity>(IEnumerable<TEntity> entities, AuditAction? action = null);

        Task CommitAsync();
    }
}
