/*
 * Holds two settable nullable counts, a current one and an older one.
 */
namespace UiPath.Scheduler.Core.Schedules.Model;

public class ScheduleExecutingInfo
{
    public long? ExecutingCount { get; set; }

    public long? ExecutingCountOldValue { get; set; }
}
