using System.Threading.Tasks;
using Abp.Dependency;
using UiPath.Orchestrator.Core.Model.Queues;

namespace UiPath.Orchestrator.Core.Interfaces.Repositories
{
    /// <summary>
    /// Rebuilds the queue statistics of every tenant (per minute, hour, day and all time).
    /// </summary>
    public interface IQueueProcessingRecordsRepository : IUiPathRepository<UiQueueProcessingRecord>, ITransientDependency
    {
        /// <summary>
        /// Returns the number of statistics rows written.
        /// </summary>
        Task<int> CalculateStatsAsync();

        Task<int> CleanupAsync(long queueId);
    }
}
