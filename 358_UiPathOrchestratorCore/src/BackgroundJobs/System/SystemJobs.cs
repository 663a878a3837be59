// The orchestrator's queue system jobs, under the type names that the scheduler's stored job
// data names (the scheduler data migration maps the older type names to these). Part 262's
// system jobs manager runs them: the queue statistics and the timeout of items left in progress.
// The other system jobs have files of their own in this folder.
using System.Threading.Tasks;
using Abp.Dependency;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Settings;

namespace UiPath.Orchestrator.Core.BackgroundJobs.System
{
    /// <summary>
    /// Aggregates the queues' processing records into their minute and hour statistics.
    /// </summary>
    public class GenerateReportsJob : BaseSystemJob, ITransientDependency
    {
        public IQueueProcessingRecordsRepository QueueProcessingRecords { get; set; }

        protected override async Task ExecuteInternalAsync()
        {
            var inserted = await QueueProcessingRecords.CalculateStatsAsync();
            Logger.Debug($"{inserted} queue statistics rows calculated.");
        }
    }

    /// <summary>
    /// Abandons the queue items left in progress longer than the configured number of minutes.
    /// </summary>
    public class UpdateUncompletedItemsJob : BaseSystemJob, ITransientDependency
    {
        public IQueueProcessingRecordsRepository QueueProcessingRecords { get; set; }

        public ISettingsProvider SettingsProvider { get; set; }

        protected override async Task ExecuteInternalAsync()
        {
            using (var unitOfWork = UnitOfWorkManager.Begin())
            {
                var abandoned = await QueueProcessingRecords.UpdateUncompletedItemsAsync(SettingsProvider.QueueItemInProgressMaxMinutes());
                await unitOfWork.CompleteAsync();
                Logger.Debug($"{abandoned} queue items left in progress were abandoned.");
            }
        }
    }
}
