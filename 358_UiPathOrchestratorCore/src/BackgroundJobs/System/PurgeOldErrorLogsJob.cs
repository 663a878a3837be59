using System;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Timing;
using UiPath.Orchestrator.Core.Interfaces.Repositories;

namespace UiPath.Orchestrator.Core.BackgroundJobs.System
{
    /// <summary>
    /// Deletes the error logs older than the monitoring shows them.
    /// </summary>
    public class PurgeOldErrorLogsJob : BaseSystemJob, ITransientDependency
    {
        /// <summary>
        /// No setting names the retention: the error logs are read through the monitoring's
        /// filters, whose time frame is at most 1440 minutes (a day).
        /// </summary>
        private static readonly TimeSpan Retention = TimeSpan.FromMinutes(1440);

        public IErrorLogsRepository ErrorLogs { get; set; }

        protected override async Task ExecuteInternalAsync()
        {
            using (var unitOfWork = UnitOfWorkManager.Begin())
            {
                var deleted = await ErrorLogs.DeleteOlderThanAsync(Clock.Now - Retention);
                await unitOfWork.CompleteAsync();
                Logger.Debug($"{deleted} error logs older than {Retention.TotalMinutes} minutes were deleted.");
            }
        }
    }
}
