/*
 * A persistence contract for schedules keyed by Guid. CreateAsync returns the stored Id. Besides
 * read, update, enable and delete, it exposes bool-returning calls to set and clear a
 * non-concurrent executing mark, check existence and acquire a per-schedule lock.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.BackgroundTasks;

public interface IBackgroundTaskScheduleStore
{
    Task<IScheduleInfo?> GetAsync(Guid scheduleId, CancellationToken ct = default);
    Task<Guid> CreateAsync(IScheduleInfo schedule, CancellationToken ct = default);
    Task<bool> SetEnabledAsync(Guid scheduleId, bool enabled, CancellationToken ct = default);
    Task<IScheduleInfo> UpdateAsync(IScheduleInfo schedule, CancellationToken ct = default);
    Task<bool> DeleteAsync(Guid scheduleId, CancellationToken ct = default);
    Task<bool> TrySetNonConcurrentExecutingAsync(Guid scheduleId, CancellationToken ct = default);
    Task<bool> SetNonConcurrentCompletedAsync(Guid scheduleId, CancellationToken ct = default);
    Task<bool> ScheduleExistsAsync(Guid scheduleId, CancellationToken ct = default);
    Task<bool> AcquireLockAsync(Guid scheduleId, CancellationToken ct = default);
}
