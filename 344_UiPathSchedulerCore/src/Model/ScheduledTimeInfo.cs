/*
 * Mutable holder for a schedule, its cron configuration and its next execution time, which is
 * named as UTC.
 */
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Schedulers;
using System;

namespace UiPath.Scheduler.Core.Model;

#region Package UiPath.Scheduler.Core.Schedulers.Cron

public class ScheduledTimeInfo
{
    public DateTime NextExecutionTimeUtc { get; set; }

    public IScheduleInfo ScheduleInfo { get; set; }

    public CronScheduleConfig SchedulerConfig { get; set; }
}

#endregion
