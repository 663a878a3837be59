using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Extensions;
using UiPath.Scheduler.Core.ComponentResolution;
using UiPath.Scheduler.Core.Exceptions;
using UiPath.Scheduler.Core.Schedules.Model;
using UiPath.Scheduler.Core.Serialization;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.Core.Schedules.Services;

/// <summary>
/// Generic service that keeps schedules and their queued tasks in step; every mutating operation
/// runs inside one transaction so a schedule and its pending task change together.
/// </summary>
public class BackgroundTaskScheduleService<TTask, TSchedule> : IBackgroundTaskScheduleService<TTask, TSchedule>
    where TTask : class, IBackgroundTaskInfo, new()
    where TSchedule : class, IScheduleInfo, new()
{
    private readonly IBackgroundTaskService<TTask> _taskService;
    private readonly IBackgroundTaskScheduleStore _scheduleStore;
    private readonly IBackgroundTaskServices _services;

    public BackgroundTaskScheduleService(IBackgroundTaskService<TTask> taskService,
        IBackgroundTaskScheduleStore scheduleStore, IBackgroundTaskServices services)
    {
        _taskService = taskService;
        _scheduleStore = scheduleStore;
        _services = services;
    }

    /// <summary>
    /// Optional hooks around locking and I/O; when null, all hook calls are skipped.
    /// </summary>
    internal IConcurrencyInterceptor ConcurrencyInterceptor { get; set; }

    public Task<IScheduleInfo> GetAsync(Guid scheduleId, bool locked = false, CancellationToken ct = default)
    {
        // Not interested in the generic argument types, as we use an IScheduleInfo.
        return _scheduleStore.GetAsync(scheduleId, locked, ct);
    }

    public async Task<IScheduleInfo> CreateAsync<THandler>(object args,
        IScheduleOptions options, CancellationToken ct = default)
        where THandler : class, IBackgroundTaskHandler
    {
        // Validates the handler type against this queue and the task type before anything is
        // stored.
        var handlerTypeInfo = BackgroundTaskHandlerTypeInfo.CheckArguments(typeof(THandler), _taskService.QueueConfig.QueueName, args, typeof(TTask));
        return await CreateAsync(handlerTypeInfo.Name, args, options, ct);
    }

    public async Task<IScheduleInfo> CreateAsync(string handlerType, object args, IScheduleOptions options,
        CancellationToken ct = default)
    {
        if (options is null)
        {
            throw new ArgumentNullException(nameof(options));
        }

        if (args is null)
        {
            throw new ArgumentNullException(nameof(args));
        }

        // Rejects an unregistered schedule type or a configuration it cannot accept, before the
        // schedule is built.
        SchedulerTypeInfo.CheckConfiguration(_services.SchedulerFactory.GetSchedulerType(options.ScheduleType, throwNotRegistered: true),
                options.ScheduleType, options.Configuration);
        string serializedArgs = SerializationHelper.Serialize(args);

        // No need to parse Arguments inside CreateScheduleInfo, because calc. of NextExecutionTimeUtc
        // is postponed in the task execution wrapper (task will be retried).
        var schedule = CreateScheduleInfo(handlerType, serializedArgs, options);
        await _services.UnitOfWorkExecutionStrategy.ExecuteWithTransactionAsync(
            async _ =>
            {
                // The store assigns the id, so it must be set before ScheduleNextAsync queues a
                // task that refers to it.
                schedule.SetId(await _scheduleStore.CreateAsync(schedule, ct));
                if (schedule.Enabled)
                {
                    // Scheduling may find no next time and disable the schedule in the same
                    // transaction, so the returned schedule can come back with Enabled false.
                    await ScheduleNextAsync(schedule, ct);
                }
            }, true, ct);

        return schedule;
    }

    public async Task<bool> SetEnabledAsync(Guid scheduleId, bool enabled, CancellationToken ct = default)
    {
        var isSuccess = await _services.UnitOfWorkExecutionStrategy.ExecuteWithTransactionAsync(
            async _ =>
            {
                // Lock and hooks run before the write; with the lock check enabled the after-lock
                // hook also runs here.
                await OnBeforeScheduleChangeAsync(nameof(SetEnabledAsync), scheduleId, false);

                // A false result means nothing was changed, so no tasks are queued or removed.
                if (!await _scheduleStore.SetEnabledAsync(scheduleId, enabled, ct))
                {
                    return false;
                }

                if (enabled)
                {
                    // Reloaded from the store because scheduling needs the full schedule, not just
                    // the id.
                    var scheduleInfo = await _scheduleStore.GetAsync(scheduleId, ct: ct);
                    await ScheduleNextAsync(scheduleInfo, ct);
                }
                else
                {
                    await DeletePendingTasksAsync(scheduleId, ct);
                }

                return true;
            }, true, ct);

        if (ConcurrencyInterceptor != null)
        {
            await ConcurrencyInterceptor?.OnAfterIOAsync(nameof(SetEnabledAsync), scheduleId);
        }

        return isSuccess;
    }

    public async Task<IScheduleInfo> UpdateAsync(IScheduleInfo schedule, CancellationToken ct = default)
    {
        var result = await _services.UnitOfWorkExecutionStrategy.ExecuteWithTransactionAsync(
            async _ =>
            {
                // Passing true runs the after-lock hook here only when the non-concurrent check is
                // disabled; otherwise it runs after the store update.
                await OnBeforeScheduleChangeAsync(nameof(UpdateAsync), schedule.Id, true);

                var updatedSchedule = await _scheduleStore.UpdateAsync(schedule, ct);
                if (updatedSchedule == null)
                {
                    return null;
                }

                if (ConcurrencyInterceptor != null && !_taskService.QueueConfig.DisableSchedulesNonConcurrentExecutionCheck)
                {
                    await ConcurrencyInterceptor.OnAfterLockAsync(nameof(UpdateAsync), schedule.Id);
                }

                // A new run is queued only when every pending task was cleared; a scheduled task
                // still running blocks it so two runs never overlap.
                if (await DeletePendingTasksAsync(updatedSchedule.Id, ct) && updatedSchedule.Enabled)
                {
                    await ScheduleNextAsync(updatedSchedule, ct);
                }

                return updatedSchedule;
            }, true, ct);

        if (ConcurrencyInterceptor != null)
        {
            await ConcurrencyInterceptor.OnAfterIOAsync(nameof(UpdateAsync), schedule.Id);
        }

        return result;
    }

    /// <summary>
    /// Requeues the next run of an enabled schedule; missing or disabled schedules are left
    /// untouched.
    /// </summary>
    public Task UpdatePendingTaskAsync(Guid scheduleId, CancellationToken ct = default)
    {
        return _services.UnitOfWorkExecutionStrategy.ExecuteWithTransactionAsync(
            async _ =>
            {
                // The lock for the scheduler's internal crud operations, like create, enable, disable, update, delete, is taken at
                // the beginning of the operation (as the scheduler is the owner of the schedule resource), skip it only if specifically
                // disabled the concurrent check (Note: that when the lock is disabled the entire true lock guarantee is broken).
                if (_taskService.QueueConfig.DisableSchedulesNonConcurrentExecutionCheck && !await _scheduleStore.AcquireLockAsync(scheduleId, ct: default))
                {
                    throw new LockAcquireException(scheduleId.ToString());
                }

                // Read with locked set to true.
                var schedule = await _scheduleStore.GetAsync(scheduleId, true, ct);
                if (schedule?.Enabled ?? false)
                {
                    if (await DeletePendingTasksAsync(schedule.Id, ct))
                    {
                        await ScheduleNextAsync(schedule, ct);
                    }
                }
            }, true, ct);
    }

    public Task<bool> DeleteAsync(Guid scheduleId, CancellationToken ct = default)
    {
        return _services.UnitOfWorkExecutionStrategy.ExecuteWithTransactionAsync(
            async _ =>
            {
                // The lock for the scheduler's internal crud operations, like create, enable, disable, update, delete, is taken at
                // the beginning of the operation (as the scheduler is the owner of the schedule resource), skip it only if specifically
                // disabled the concurrent check (Note: that when the lock is disabled the entire true lock guarantee is broken).
                if (_taskService.QueueConfig.DisableSchedulesNonConcurrentExecutionCheck && !await _scheduleStore.AcquireLockAsync(scheduleId, ct: default))
                {
                    throw new LockAcquireException(scheduleId.ToString());
                }

                // Pending tasks are removed only when the schedule row existed and was deleted.
                if (!await _scheduleStore.DeleteAsync(scheduleId, ct))
                {
                    return false;
                }

                await DeletePendingTasksAsync(scheduleId, ct);
                return true;
            }, true, ct);
    }

    protected virtual IScheduleInfo CreateScheduleInfo(string handlerType, string arguments, IScheduleOptions options)
    {
        var schedule = new TSchedule();
        schedule.Initialize(handlerType, arguments, options);
        return schedule;
    }

    /// <summary>
    /// Returns false when a scheduled task is running and so cannot be removed; such tasks are
    /// skipped, not deleted.
    /// </summary>
    private async Task<bool> DeletePendingTasksAsync(Guid scheduleId, CancellationToken ct = default)
    {
        const int repeatCount = 3;

        var deleted = true;
        var repeat = false;
        // Up to 3 passes, because a task can change state between the read and the delete and make
        // the delete fail.
        for (var i = 0; i < repeatCount; i++)
        {
            deleted = true;
            repeat = false;
            var deleteTasks = await _taskService.GetScheduledTasksAsync(scheduleId, ct);
            if (deleteTasks.Count == 0)
            {
                return true;
            }

            foreach (var deleteTask in deleteTasks)
            {
                // Only WaitingForCorrelation, Ready and Acquired tasks are deleted; other states are left in
                // place.
                if (deleteTask.Status is not (BackgroundTaskStatus.WaitingForCorrelation or BackgroundTaskStatus.Ready or BackgroundTaskStatus.Acquired))
                {
                    if (deleteTask.Status == BackgroundTaskStatus.Running && deleteTask.IsScheduledTask())
                    {
                        // Only scheduled tasks that are running at the moment should not be deleted.
                        // The rest of running tasks now are for sure timed out.
                        deleted = false;
                    }
                    continue;
                }

                if (!await _taskService.DeleteAsync(deleteTask.Id, ct))
                {
                    repeat = true;
                }
            }

            // Stops early on cancellation, or once a pass had no failed deletes.
            if (ct.IsCancellationRequested || !repeat)
            {
                break;
            }
        }

        if (repeat)
        {
            // If deletes were still failing when the loop ended on cancellation, this throws
            // instead of returning a partial result.
            ct.ThrowIfCancellationRequested();
        }

        return deleted;
    }

    private async Task ScheduleNextAsync(IScheduleInfo schedule, CancellationToken ct = default)
    {
        // Resolution is cached per schedule type, so the reflection over the scheduler type
        // happens once per type.
        var scheduler = _services.SchedulerFactory.Create(schedule.ScheduleType);
        Type schedulerType = scheduler.GetType();
        ISchedulerResolution schedulerResolution = SchedulerResolutionCache.GetOrAdd(schedule.ScheduleType, schedulerType);
        object configuration = schedulerResolution.ResolveConfiguration(schedule, schedulerType);
        var args = new ScheduleArgs(_taskService.QueueConfig);
        var options = await schedulerResolution.InvokeGetNextExecutionOptionsAsync(scheduler, schedule, configuration, args, ct);
        // No next time, or one past EndTime, means the schedule has expired, so it is disabled
        // instead of queued.
        if (options?.ScheduledTime is null || options.ScheduledTime > schedule?.EndTime)
        {
            await SetEnabledAsync(schedule!.Id, false, ct);
            // Kept in step with the store so callers see the disabled state.
            schedule.Enabled = false;
        }
        else
        {
            await _taskService.EnqueueAsync(schedule.HandlerType, schedule.Arguments, options, ct);
        }
    }

    private async Task OnBeforeScheduleChangeAsync(string operationName, Guid scheduleId,
        bool runOnAfterLockOnlyForDisabledSchedulesNonConcurrentExecutionCheck)
    {
        if (ConcurrencyInterceptor != null)
        {
            await ConcurrencyInterceptor.OnBeforeLockAsync(operationName, scheduleId);
        }

        // The lock for the scheduler's internal crud operations, like create, enable, disable, update, delete, is taken at
        // the beginning of the operation (as the scheduler is the owner of the schedule resource), skip it only if specifically
        // disabled the concurrent check (Note: that when the lock is disabled the entire true lock guarantee is broken).
        if (_taskService.QueueConfig.DisableSchedulesNonConcurrentExecutionCheck && !await _scheduleStore.AcquireLockAsync(scheduleId, ct: default))
        {
            throw new LockAcquireException(scheduleId.ToString());
        }

        if (ConcurrencyInterceptor != null)
        {
            // The after-lock hook runs when the lock was just taken, or when the caller asked for
            // it regardless.
            if (_taskService.QueueConfig.DisableSchedulesNonConcurrentExecutionCheck || !runOnAfterLockOnlyForDisabledSchedulesNonConcurrentExecutionCheck)
            {
                // Allow users to have a hook after lock acquire
                await ConcurrencyInterceptor.OnAfterLockAsync(operationName, scheduleId);
            }
            await ConcurrencyInterceptor.OnBeforeIOAsync(operationName, scheduleId);
        }
    }
}
