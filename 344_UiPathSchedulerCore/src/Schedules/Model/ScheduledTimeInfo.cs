/*
 * Pairs a settable UTC execution time with a schedule and a cron configuration; none of them is
 * validated.
 */
using UiPath.Scheduler.Core.Schedules.Cron;

namespace UiPath.Scheduler.Core.Schedules.Model;

public class ScheduledTimeInfo
{
    public DateTime NextExecutionTimeUtc { get; set; }

    public IScheduleInfo ScheduleInfo { get; set; }

    public CronScheduleConfig SchedulerConfig { get; set; }
}
