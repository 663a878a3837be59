/*
 * Schedule operations generic over the concrete task and schedule classes, both of which need
 * parameterless constructors. A schedule is created from a handler given either as a type argument
 * or as a type name, together with untyped arguments and schedule options. Setting the enabled
 * state and deleting report their outcome as bools.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.BackgroundTasks;

public interface IBackgroundTaskScheduleService<TTask, TSchedule>
    where TTask : class, IBackgroundTaskInfo, new()
    where TSchedule : class, IScheduleInfo, new()
{
    Task<IScheduleInfo?> GetAsync(Guid scheduleId, CancellationToken ct = default);
    /// <summary>
    /// This overload names the handler by a class implementing IBackgroundTaskHandler rather than
    /// by a string.
    /// </summary>
    Task<IScheduleInfo> CreateAsync<THandler>(object? args, IScheduleOptions options, CancellationToken ct = default)
        where THandler : class, IBackgroundTaskHandler;
    Task<IScheduleInfo> CreateAsync(string handlerType, object? args, IScheduleOptions options, CancellationToken ct = default);
    Task<bool> SetEnabledAsync(Guid scheduleId, bool enabled, CancellationToken ct = default);
    Task<IScheduleInfo> UpdateAsync(IScheduleInfo schedule, CancellationToken ct = default);
    Task UpdatePendingTaskAsync(Guid scheduleId, CancellationToken ct = default);
    Task<bool> DeleteAsync(Guid scheduleId, CancellationToken ct = default);
}
