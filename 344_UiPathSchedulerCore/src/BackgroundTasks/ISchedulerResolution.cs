/*
 * Turns a schedule's configuration into an object for a resolved scheduler type, and asks a
 * scheduler for the next execution options.
 */
using System;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.BackgroundTasks;

public interface ISchedulerResolution
{
    object ResolveConfiguration(IScheduleInfo schedule, Type schedulerResolvedType);
    Task<ScheduledBackgroundTaskOptions> InvokeGetNextExecutionOptionsAsync(IScheduler scheduler, IScheduleInfo schedule, object? configuration, ScheduleArgs scheduleArgs);
}
