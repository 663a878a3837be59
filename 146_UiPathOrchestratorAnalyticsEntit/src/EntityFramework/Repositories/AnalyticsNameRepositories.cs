using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Abp.EntityFramework;
using UiPath.Orchestrator.Analytics.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Analytics.Core.Model;

namespace UiPath.Orchestrator.Analytics.EntityFramework.EntityFramework.Repositories
{
    /// <summary>
    /// Reads of the Insights database by SQL, the tenant and names passed as parameters (EF turns
    /// each {n} into a parameter). The queries run to their end before the task is handed back, so
    /// callers that start several at once in one unit of work don't share its context concurrently.
    /// </summary>
    public abstract class AnalyticsQueryRepository
    {
        private readonly IDbContextProvider<UiPathAnalyticsDbContext> _dbContextProvider;

        protected AnalyticsQueryRepository(IDbContextProvider<UiPathAnalyticsDbContext> dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        protected Task<List<T>> QueryAsync<T>(string sql, params object[] parameters)
            => Task.FromResult(_dbContextProvider.GetDbContext().Database.SqlQuery<T>(sql, parameters).ToList());
    }

    /// <summary>
    /// The tenant's process groups are the rows of the vwProcessGroups view that the cubes' import
    /// queries read. Its processes are those of its robot logs in the Insights database (the rows
    /// that a process table imports), per folder; those without a dataset row still need a table.
    /// </summary>
    public class AnalyticsProcessNameRepository : AnalyticsQueryRepository, IAnalyticsProcessNameRepository
    {
        private const string Processes = "SELECT DISTINCT l.[ProcessName], l.[OrganizationUnitId] FROM [RobotLogs] l WHERE l.[TenantId] = {0}";

        public AnalyticsProcessNameRepository(IDbContextProvider<UiPathAnalyticsDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }

        [UnitOfWork]
        public virtual Task<List<UiProcessGroupView>> GetProcessGroupsAsync(int tenantId)
            => QueryAsync<UiProcessGroupView>("SELECT [Cube], [GroupName] FROM [vwProcessGroups] WHERE [TenantId] = {0}", tenantId);

        [UnitOfWork]
        public virtual Task<List<UiPerProcessTablesView>> GetWhitelistedProcessesAsync(int tenantId)
            => QueryAsync<UiPerProcessTablesView>(Processes, tenantId);

        [UnitOfWork]
        public virtual Task<List<UiPerProcessTablesView>> GetProcessesRequiringTablesAsync(int tenantId)
            => QueryAsync<UiPerProcessTablesView>(Processes + @"
 AND NOT EXISTS (SELECT 1 FROM [Datasets] d WHERE d.[TenantId] = l.[TenantId] AND d.[ProcessName] = l.[ProcessName] AND d.[OrganizationUnitId] = l.[OrganizationUnitId])", tenantId);
    }

    /// <summary>
    /// The tenant's queue groups are the rows of the vwQueueGroups view that the cubes' import
    /// queries read. Its queues are those of its queue items in the Insights database, per folder;
    /// those without a dataset row still need a table.
    /// </summary>
    public class AnalyticsQueueNameRepository : AnalyticsQueryRepository, IAnalyticsQueueNameRepository
    {
        private const string Queues = "SELECT DISTINCT i.[QueueName], i.[OrganizationUnitId] FROM [QueueItems] i WHERE i.[TenantId] = {0}";

        public AnalyticsQueueNameRepository(IDbContextProvider<UiPathAnalyticsDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }

        [UnitOfWork]
        public virtual Task<List<UiQueueGroupView>> GetQueueGroupsAsync(int tenantId)
            => QueryAsync<UiQueueGroupView>("SELECT [Cube], [GroupName] FROM [vwQueueGroups] WHERE [TenantId] = {0}", tenantId);

        [UnitOfWork]
        public virtual Task<List<UiPerQueueTablesView>> GetWhitelistedQueuesAsync(int tenantId)
            => QueryAsync<UiPerQueueTablesView>(Queues, tenantId);

        [UnitOfWork]
        public virtual Task<List<UiPerQueueTablesView>> GetQueuesRequiringTablesAsync(int tenantId)
            => QueryAsync<UiPerQueueTablesView>(Queues + @"
 AND NOT EXISTS (SELECT 1 FROM [Datasets] d WHERE d.[TenantId] = i.[TenantId] AND d.[QueueName] = i.[QueueName] AND d.[OrganizationUnitId] = i.[OrganizationUnitId])", tenantId);
    }

    /// <summary>
    /// The Insights database's Settings table: a value per tenant and name.
    /// </summary>
    public class AnalyticsSettingsRepository : AnalyticsQueryRepository, IAnalyticsSettingsRepository
    {
        public AnalyticsSettingsRepository(IDbContextProvider<UiPathAnalyticsDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }

        [UnitOfWork]
        public virtual async Task<UiAnalyticsSetting> GetUiAnalyticsSetting(int tenantId, string name)
            => (await QueryAsync<UiAnalyticsSetting>("SELECT [Value] FROM [Settings] WHERE [TenantId] = {0} AND [Name] = {1}", tenantId, name)).FirstOrDefault();
    }
}
