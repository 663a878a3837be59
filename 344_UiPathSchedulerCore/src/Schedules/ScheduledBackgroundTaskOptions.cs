/*
 * Background task options with an optional schedule id and an object-typed Arguments that hides
 * the base member.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.Schedules
{
    public class ScheduledBackgroundTaskOptions : BackgroundTaskOptions
    {
        public Guid? ScheduleId { get; set; }

        public new object Arguments { get; set; }
    }
}
