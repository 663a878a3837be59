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

        /// <summary>
        /// Abandons the items of every queue that have been in progress longer than the minutes
        /// given; answers how many.
        /// </summary>
        Task<int> UpdateUncompletedItemsAsync(int inProgressMaxMinutes);
    }
}
