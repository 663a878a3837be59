/*
 * Manages recurring schedules for task type TTask and schedule type TSchedule, both needing a
 * public parameterless constructor. It reads, creates, enables, updates and deletes schedules, and
 * refreshes a schedule's pending task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.Schedules
{
    public interface IBackgroundTaskScheduleService<TTask, TSchedule>
        where TTask : class, IBackgroundTaskInfo, new()
        where TSchedule : class, IScheduleInfo, new()
    {
        /// <summary>
        /// The locked flag, false by default, asks for the schedule to be read under a lock.
        /// </summary>
        Task<IScheduleInfo> GetAsync(Guid scheduleId, bool locked = false, CancellationToken ct = default);
        /// <summary>
        /// This overload names the handler by type; the next one takes it as a string.
        /// </summary>
        Task<IScheduleInfo> CreateAsync<THandler>(object args, IScheduleOptions options, CancellationToken ct = default) where THandler : class, IBackgroundTaskHandler;
        Task<IScheduleInfo> CreateAsync(string handlerType, object args, IScheduleOptions options, CancellationToken ct = default);
        Task<bool> SetEnabledAsync(Guid scheduleId, bool enabled, CancellationToken ct = default);
        Task<IScheduleInfo> UpdateAsync(IScheduleInfo schedule, CancellationToken ct = default);
        Task UpdatePendingTaskAsync(Guid scheduleId, CancellationToken ct = default);
        Task<bool> DeleteAsync(Guid scheduleId, CancellationToken ct = default);
    }
}
