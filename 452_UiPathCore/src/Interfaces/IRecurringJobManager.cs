using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Core.BackgroundJobs.System;
using UiPath.Core.Model;
using UiPath.Core.Services;

namespace UiPath.Core.Interfaces
{
    /// <summary>
    /// Schedules background jobs by cron expression or delay and manages them through returned job
    /// keys.
    /// </summary>
    public interface IRecurringJobManager : Abp.Threading.BackgroundWorkers.IBackgroundWorker
    {
        // TJob: type of job, args: type of arguments, cronExpressions = cron expression to schedule job, description = just as simple string
        // returns jobKey for manipulating the job
        Task<string> AddRecurringJobAsync<TJob, TArgs>(TArgs args, string cronExpressions, string description) where TJob : Abp.BackgroundJobs.IBackgroundJob<TArgs>;

        // TJob: type of job, args: type of arguments
        // returns jobKey for manipulating the job
        Task<string> AddDelayedJobAsync<TJob, TArgs>(TArgs args, TimeSpan stopInterval, string description) where TJob : Abp.BackgroundJobs.IBackgroundJob<TArgs>;

        // TJob: type of job, jobKey: key of job to update, args: new arguments, cronExpression: cron, description: new description
        Task UpdateRecurringJobAsync<TJob, TArgs>(string jobKey, TArgs args, string cronExpression, string description) where TJob : Abp.BackgroundJobs.IBackgroundJob<TArgs>;
        
        /// <summary>
        /// Reapplies the given cron expressions to their jobs using the new time zone.
        /// </summary>
        void RescheduleJobsOnNewTimezone(KeyCronPair[] keyCronPairs, TimeZoneInfo timeZone);

        // jobKey: unique key to identify job
        Task DeleteRecurringJobAsync(string jobKey);

        // array of keys that should be deleted
        Task DeleteRecurringJobsAsync(IEnumerable<string> strJobKeys);

        /// <summary>
        /// Returns null when the expression has no next occurrence.
        /// </summary>
        DateTime? GetCronNextOccurence(string cronExpression);

        /// <summary>
        /// Registers the built-in system jobs described by the descriptors.
        /// </summary>
        void SetupSystemJobs(SystemJobDescriptor[] jobs);
    }
}
