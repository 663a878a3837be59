/*
 * Carries a schedule with three nullable times, all set only through the constructor and read-only
 * afterwards; the class computes nothing itself.
 */
namespace UiPath.Scheduler.Core.Schedules.Model;

public class MisfireInfo
{
    public MisfireInfo(IScheduleInfo scheduleInfo, DateTime? lastScheduledTime, DateTime? misfireNextScheduledTime, DateTime? nextScheduledTime)
    {
        ScheduleInfo = scheduleInfo;
        LastScheduledTime = lastScheduledTime;
        MisfireNextScheduledTime = misfireNextScheduledTime;
        NextScheduledTime = nextScheduledTime;
    }

    public IScheduleInfo ScheduleInfo { get; }

    public DateTime? LastScheduledTime { get; }

    public DateTime? MisfireNextScheduledTime { get; }

    public DateTime? NextScheduledTime { get; }
}
