/*
 * Maps a schedule type name to a scheduler type or to a new scheduler instance.
 */
using UiPath.Scheduler.Core.Schedules;

using System;

namespace UiPath.Scheduler.Core.BackgroundTasks;

public interface ISchedulerFactory
{
    Type GetSchedulerType(string scheduleType, bool throwNotRegistered = true);
    IScheduler Create(string scheduleType);
}
