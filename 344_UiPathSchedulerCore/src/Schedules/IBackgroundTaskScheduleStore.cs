/*
 * Persistence contract for schedules keyed by Guid: create, read, update and delete, an enabled
 * toggle, an existence check, lock acquisition, and two calls that mark a non-concurrent schedule
 * as executing and as completed. The generic form binds a store to one schedule storage type.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.Schedules
{
    public interface IBackgroundTaskScheduleStore
    {
        Task<IScheduleInfo> GetAsync(Guid scheduleId, bool locked = false, CancellationToken ct = default);
        Task<Guid> CreateAsync(IScheduleInfo schedule, CancellationToken ct = default);
        Task<bool> SetEnabledAsync(Guid scheduleId, bool enabled, CancellationToken ct = default);
        Task<IScheduleInfo> UpdateAsync(IScheduleInfo schedule, CancellationToken ct = default);
        Task<bool> DeleteAsync(Guid scheduleId, CancellationToken ct = default);
        Task<bool> SetNonConcurrentExecutingAsync(Guid scheduleId, CancellationToken ct = default);
        Task<bool> SetNonConcurrentCompletedAsync(Guid scheduleId, CancellationToken ct = default);
        Task<bool> ScheduleExistsAsync(Guid scheduleId, CancellationToken ct = default);
        Task<bool> AcquireLockAsync(Guid scheduleId, CancellationToken ct = default);
    }

    /// <summary>
    /// The schedule store whose schedules are stored as T.
    /// </summary>
    public interface IBackgroundTaskScheduleStore<T> : IBackgroundTaskScheduleStore
    {
    }
}
