using System;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    /// <summary>
    /// Represents information about a background task schedule.
    /// </summary>
    public class ScheduleInfo : ScheduleInfo<Guid?>
    {
    }
}
