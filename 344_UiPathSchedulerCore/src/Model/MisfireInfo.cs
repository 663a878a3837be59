/*
 * Immutable holder pairing a schedule with three nullable times: its last scheduled time, a
 * misfire next scheduled time and the regular next scheduled time. Constructor arguments are
 * stored as given.
 */
using UiPath.Scheduler.Core.BackgroundTasks;
using System;

namespace UiPath.Scheduler.Core.Model;

#region Package UiPath.Scheduler.Core.Schedulers.Cron

public class MisfireInfo
{
    public MisfireInfo(IScheduleInfo scheduleInfo,
        DateTime? lastScheduledTime,
        DateTime? misfireNextScheduledTime,
        DateTime? nextScheduledTime)
    {
        this.ScheduleInfo = scheduleInfo;
        this.LastScheduledTime = lastScheduledTime;
        this.MisfireNextScheduledTime = misfireNextScheduledTime;
        this.NextScheduledTime = nextScheduledTime;
    }

    public IScheduleInfo ScheduleInfo { get; }

    public DateTime? LastScheduledTime { get; }

    public DateTime? MisfireNextScheduledTime { get; }

    public DateTime? NextScheduledTime { get; }
}

#endregion
