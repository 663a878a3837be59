using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.Analytics.Core.Model;

namespace UiPath.Orchestrator.Analytics.Core.Interfaces.Repositories
{
    /// <summary>
    /// The Insights database's processes: the tenant's process groups, the processes chosen for
    /// their own tables, and those of them that still need a table.
    /// </summary>
    public interface IAnalyticsProcessNameRepository
    {
        Task<List<UiProcessGroupView>> GetProcessGroupsAsync(int tenantId);

        Task<List<UiPerProcessTablesView>> GetWhitelistedProcessesAsync(int tenantId);

        Task<List<UiPerProcessTablesView>> GetProcessesRequiringTablesAsync(int tenantId);
    }
}
