using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Audit;

namespace UiPath.Orchestrator.Application.Interfaces
{
    /// <summary>
    /// Where an auditor keeps what it collected: the operation's info row, its entries, and the
    /// folder the operation ran in.
    /// </summary>
    public interface IAuditStore
    {
        long InsertInfo(AuditorInfo auditInfo);

        void UpdateInfo(AuditorInfo auditInfo);

        Task InsertEntriesAsync(IEnumerable<AuditorEntry> entries, long infoId);

        Task<string> GetFolderContext();
    }
}
