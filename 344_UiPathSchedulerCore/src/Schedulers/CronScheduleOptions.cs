using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Schedulers.Cron;

namespace UiPath.Scheduler.Core.Schedulers
{
    /// <inheritdoc />
    /// <summary>
    /// Options for a scheduler that uses the cron scheduling expression.
    /// </summary>
    /// <remarks>This option has been implemented considering the expression presented on https://www.quartz-scheduler.net/documentation/quartz-3.x/tutorial/crontriggers.html#introduction</remarks>
    public class CronScheduleOptions : ScheduleOptions<CronScheduleConfig>
    {
        public const string SchedulerWellKnownName = "CronScheduler";

        /// <summary>
        /// Ties these options to the scheduler registered under the same well-known name.
        /// </summary>
        public CronScheduleOptions() : base(SchedulerWellKnownName)
        { }
    }
}
