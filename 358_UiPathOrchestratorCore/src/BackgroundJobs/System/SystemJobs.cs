// The orchestrator's recurring system jobs, under the type names that the scheduler's stored job
// data names (the scheduler data migration maps the older type names to these). Part 262's
// system jobs manager runs them. The queue jobs run the queue statistics and the timeout of items
// left in progress; the others' work (licence usage statistics, robot heartbeats, notifications,
// error-log purge, alert mails) belongs to services that are not in the sources: run here, they
// say so.
using System;
using System.Threading.Tasks;
using Abp.Dependency;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Settings;

namespace UiPath.Orchestrator.Core.BackgroundJobs.System
{
    public abstract class UnavailableSystemJob : BaseSystemJob
    {
        protected override Task ExecuteInternalAsync() =>
            throw new NotSupportedException($"The work of {GetType().Name} is not part of this build.");
    }

    public class AggregateLicenseUsageStatsJob : UnavailableSystemJob { }

    public class DetectNotRespondingRobotsJob : UnavailableSystemJob { }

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

    public class NotificationDistributerJob : UnavailableSystemJob { }

    public class PurgeOldErrorLogsJob : UnavailableSystemJob { }

    /// <summary>
    /// Abandons the queue items left in progress longer than the configured number of minutes.
    /// </summary>
    public class UpdateUncompletedItemsJob : BaseSystemJob, ITransientDependency
    {
        public IQueueProcessingRecordsRepository QueueProcessingRecords { get; set; }

        public ISettingsProvider SettingsProvider { get; set; }

        protected override async Task ExecuteInternalAsync()
        {
            var abandoned = await QueueProcessingRecords.UpdateUncompletedItemsAsync(SettingsProvider.QueueItemInProgressMaxMinutes());
            Logger.Debug($"{abandoned} queue items left in progress were abandoned.");
        }
    }
}
