using System;

namespace UiPath.Orchestrator.Core.Scheduling
{
    /// <summary>
    /// When a recurring job fires: its cron expression in a time zone, an optional end, an optional
    /// holiday calendar (by name) whose days it skips, and the trigger's description.
    /// </summary>
    public class TriggerArgs
    {
        public string CronExpression { get; set; }

        public TimeZoneInfo TimeZone { get; set; }

        public DateTimeOffset? EndAt { get; set; }

        public string CalendarName { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// The trigger of a queue schedule: when its end date leaves no cron fire time, it runs once at
    /// that end date.
    /// </summary>
    public class QueueTriggerArgs : TriggerArgs
    {
    }
}
