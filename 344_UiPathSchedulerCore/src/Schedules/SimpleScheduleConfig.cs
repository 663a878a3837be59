/*
 * Schedule configuration holding a repeat interval and an optional repeat count.
 */
namespace UiPath.Scheduler.Core.Schedules
{
    public class SimpleScheduleConfig : ScheduleConfig
    {
        public int RepeatInterval { get; set; }

        public int? RepeatCount { get; set; }
    }
}
