/*
 * Contract for an auditor exposing an id, a configuration and info, plus Begin, InsertEntries and
 * Commit operations for audit entries.
 */
using System.Collections.Generic;
using UiPath.Core.Enums;

namespace UiPath.Core.Audit.Interfaces
{
    public interface IAuditor
    {
        string Id { get; }
        IAuditorConfiguration Configuration { get; }
        AuditorInfo Info { get; }

        void Begin();
        void InsertEntries(IEnumerable<AuditorEntry> entries);
        void Commit();
    }
}
