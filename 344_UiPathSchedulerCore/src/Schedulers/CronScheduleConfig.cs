using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.Schedulers
{
    /// <summary>
    /// Per-schedule cron settings; unset values fall back to the queue configuration.
    /// </summary>
    public class CronScheduleConfig : ScheduleConfig
    {
        /// <summary>
        /// Gets or sets the cron expression to execute this task.
        /// </summary>
        /// <value>The cron expression per quartz.net specifications (https://www.quartz-scheduler.net/decompiled/api/Crontrigger/Cronexpression.html)</value>
        public string CronExpression { get; set; }

        /// <summary>
        /// Gets or sets the time zone identifier to be used when interpreting the cron expression. Leave empty to use the
        /// default time zone, UTC.
        /// </summary>
        /// <value>The time zone identifier. Check the timeZones.json file for the list of possible values</value>
        public string TimeZoneId { get; set; }

        /// <summary>
        /// Gets or sets the threshold in seconds for when a scheduled item is considered misfired. Overrides the value found in <see cref="BackgroundQueueConfig"/> of the queue from where the schedule is triggered
        /// </summary>
        public int? MisfireTresholdSeconds { get; set; }
    }
}
