/*
 * Schedules IAsyncBackgroundJob types: recurring jobs driven by TriggerArgs and one-off delayed
 * jobs, which it can later update, delete, run or execute by job key. Trigger queries give the
 * next cron occurrence or say whether a given time is included.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.BackgroundJobs;
using UiPath.Orchestrator.Core.BackgroundWorkers;

namespace UiPath.Orchestrator.Core.Scheduling
{
    public interface IRecurringJobManager : IExplicitBackgroundWorker
    {
        /// <summary>
        /// TJob must be a job whose argument type is TArgs, so the args given here fit its
        /// ExecuteAsync; this overload takes an explicit job key, the next one does not.
        /// </summary>
        Task<string> AddRecurringJobAsync<TJob, TArgs>(TArgs args, TriggerArgs triggerArgs, string jobKey) where TJob : IAsyncBackgroundJob<TArgs>;

        Task<string> AddRecurringJobAsync<TJob, TArgs>(TArgs args, TriggerArgs triggerArgs) where TJob : IAsyncBackgroundJob<TArgs>;

        Task<string> AddDelayedJobAsync<TJob, TArgs>(TArgs args, TimeSpan stopInterval, string description) where TJob : IAsyncBackgroundJob<TArgs>;

        Task UpdateRecurringJobAsync<TJob, TArgs>(string jobKey, TArgs args, TriggerArgs triggerArgs)
            where TJob : IAsyncBackgroundJob<TArgs>;

        Task DeleteRecurringJobAsync(string jobKey);

        Task DeleteRecurringJobsAsync(IEnumerable<string> strJobKeys);

        Task<DateTime?> GetCronNextOccurrenceAsync(TriggerArgs args);

        Task ExecuteRecurringJobAsync(string jobKey);

        Task RunRecurringJobAsync(string jobKey);

        Task<bool> IsTimeIncluded(TriggerArgs triggerArgs, DateTimeOffset datetime);
    }
}
