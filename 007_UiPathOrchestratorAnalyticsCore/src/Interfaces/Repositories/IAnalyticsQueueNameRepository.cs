using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.Analytics.Core.Model;

namespace UiPath.Orchestrator.Analytics.Core.Interfaces.Repositories
{
    /// <summary>
    /// The Insights database's queues: the tenant's queue groups, the queues chosen for their own
    /// tables, and those of them that still need a table.
    /// </summary>
    public interface IAnalyticsQueueNameRepository
    {
        Task<List<UiQueueGroupView>> GetQueueGroupsAsync(int tenantId);

        Task<List<UiPerQueueTablesView>> GetWhitelistedQueuesAsync(int tenantId);

        Task<List<UiPerQueueTablesView>> GetQueuesRequiringTablesAsync(int tenantId);
    }
}
