/*
 * Keeps runs of tasks that belong to the same schedule from overlapping, and queues the next
 * occurrence once a scheduled run ends. HandleTaskStartingAsync gates a scheduled task on a
 * per-schedule claim in the schedule store and then executes, defers or deletes it.
 * HandleTaskCompletingAsync either repeats the lock call or marks the non-concurrent run
 * completed. HandleTaskCompletedAsync asks the schedule's scheduler for the next execution and
 * then either disables the schedule or enqueues a new task. An optional ConcurrencyInterceptor is
 * notified before and after the lock and I/O steps along this path.
 */
using UiPath.Scheduler.Core.BackgroundTasks.Extensions;
using UiPath.Scheduler.Core.Common;
using UiPath.Scheduler.Core.ComponentResolution;
using UiPath.Scheduler.Core.Runtime;
using UiPath.Scheduler.Core.Serialization;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.BackgroundTasks;

/// <summary>
/// Marks a class with a schedule-type string; it can be placed only on classes, and at most once
/// per class.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class ScheduleTypeAttribute : Attribute
{
    public ScheduleTypeAttribute(string scheduleType)
    {
        this.ScheduleType = scheduleType;
    }

    public string ScheduleType { get; }
}

public class NonConcurrentScheduleTaskInterceptor<TTask, TSchedule> :
    IBackgroundTaskInterceptor<TTask>
where TTask : class, IBackgroundTaskInfo, new()
    where TSchedule : class, IScheduleInfo, new()
{
    private readonly IBackgroundTaskService<TTask> _taskService;
    private readonly IBackgroundTaskScheduleService<TTask, TSchedule> _scheduleService;
    private readonly IBackgroundTaskScheduleStore<TSchedule> _schedulesStore;
    private readonly IBackgroundTaskServices _services;

    public NonConcurrentScheduleTaskInterceptor(IBackgroundTaskService<TTask> taskService,
        IBackgroundTaskScheduleService<TTask, TSchedule> scheduleService,
        IBackgroundTaskScheduleStore<TSchedule> schedulesStore,
        IBackgroundTaskServices services)
    {
        this._taskService = taskService;
        this._scheduleService = scheduleService;
        this._schedulesStore = schedulesStore;
        this._services = services;
    }

    public int OrderNo => 0;

    /// <summary>
    /// Optional hook; every call site checks it for null, so leaving it unset skips all
    /// notifications. Hooks are awaited inline, so a slow or throwing hook delays or aborts the
    /// step it surrounds.
    /// </summary>
    internal IConcurrencyInterceptor ConcurrencyInterceptor { get; set; }

    /// <summary>
    /// Checks if the interceptor should stop task execution in this round.
    /// </summary>
    public async Task<BackgroundTaskActionResult> HandleTaskStartingAsync(BackgroundTaskExecutionContext executionContext)
    {
        // Tasks not tied to a schedule are never gated.
        if (!executionContext.TaskInfo.IsScheduledTask())
            return BackgroundTaskActionResult.Execute;

        if (this.ConcurrencyInterceptor != null)
            await this.ConcurrencyInterceptor.OnBeforeLockAsync("HandleTaskStartingAsync", executionContext);

        // With the flag set, the gate is the store's AcquireLockAsync; otherwise it is
        // TrySetNonConcurrentExecutingAsync. A failed lock in this branch skips the
        // schedule-existence check and falls through to the defer of now plus 10 seconds.
        if (executionContext.QueueConfig.DisableSchedulesNonConcurrentExecutionCheck)
        {
            if (await this._schedulesStore.AcquireLockAsync(executionContext.TaskInfo.ScheduleId.Value))
            {
                if (this.ConcurrencyInterceptor != null)
                    await this.ConcurrencyInterceptor.OnAfterLockAsync("HandleTaskStartingAsync", executionContext);

                // The before-I/O hook fires here, and its matching after-I/O hook fires later in
                // HandleTaskStartedAsync.
                if (this.ConcurrencyInterceptor != null)
                    await this.ConcurrencyInterceptor.OnBeforeIOAsync("HandleTaskStartingAsync", executionContext);
                return BackgroundTaskActionResult.Execute;
            }
        }
        else
        {
            if (await this._schedulesStore.TrySetNonConcurrentExecutingAsync(executionContext.TaskInfo.ScheduleId.Value))
            {
                if (this.ConcurrencyInterceptor != null)
                    await this.ConcurrencyInterceptor.OnAfterLockAsync("HandleTaskStartingAsync", executionContext);

                if (this.ConcurrencyInterceptor != null)
                    await this.ConcurrencyInterceptor.OnBeforeIOAsync("HandleTaskStartingAsync", executionContext);

                return BackgroundTaskActionResult.Execute;
            }

            // if the schedule doesn't exist anymore, return Delete
            if (!await this._schedulesStore.ScheduleExistsAsync(executionContext.TaskInfo.ScheduleId.Value))
                return BackgroundTaskActionResult.Delete;
        }

        // defer execution for some amount of time because apparently, there are tasks working on this schedule
        return BackgroundTaskActionResult.Defer(SystemTime.UtcNow.AddSeconds(10));
    }

    /// <summary>
    /// Called just before the background task start callback of the handler is called.
    /// </summary>
    public async Task HandleTaskStartedAsync(BackgroundTaskExecutionContext executionContext)
    {
        // Fires for every task, scheduled or not, because there is no IsScheduledTask check here.
        if (this.ConcurrencyInterceptor != null)
            await this.ConcurrencyInterceptor.OnAfterIOAsync("HandleTaskStartedAsync", executionContext);
    }

    // completed or faulted
    public async Task HandleTaskCompletingAsync(BackgroundTaskExecutionContext executionContext)
    {
        if (!executionContext.TaskInfo.IsScheduledTask())
            return;

        if (this.ConcurrencyInterceptor != null)
            await this.ConcurrencyInterceptor.OnBeforeLockAsync("HandleTaskCompletingAsync", executionContext);

        // Follows the same flag as the start gate. With the flag set, the lock is requested again,
        // and a refusal throws LockAcquireException naming the schedule id. Otherwise the
        // schedule's non-concurrent mark is set to completed.
        if (executionContext.QueueConfig.DisableSchedulesNonConcurrentExecutionCheck)
        {
            if (!await this._schedulesStore.AcquireLockAsync(executionContext.TaskInfo.ScheduleId.Value))
                throw new LockAcquireException(executionContext.TaskInfo.ScheduleId.Value.ToString());
        }
        else
        {
            await this._schedulesStore.SetNonConcurrentCompletedAsync(executionContext.TaskInfo.ScheduleId.Value);
        }

        if (this.ConcurrencyInterceptor != null)
            await this.ConcurrencyInterceptor.OnAfterLockAsync("HandleTaskCompletingAsync", executionContext);
    }

    /// <summary>
    /// Called just after the background task end callback of the handler is called.
    /// </summary>
    public async Task HandleTaskCompletedAsync(BackgroundTaskExecutionContext executionContext)
    {
        // Only runs whose context reports a final status move the schedule forward.
        if (executionContext.TaskInfo.IsScheduledTask() && executionContext.HasFinalStatus())
        {
            if (this.ConcurrencyInterceptor != null)
                await this.ConcurrencyInterceptor.OnBeforeIOAsync("HandleTaskCompletedAsync", executionContext);

            var schedule = await this._schedulesStore.GetAsync(executionContext.TaskInfo.ScheduleId.Value);
            // A missing or disabled schedule ends here with nothing enqueued.
            if (schedule != null && schedule.Enabled)
            {
                // The handler's result can disable the schedule outright, and in that case the
                // scheduler is never consulted.
                var disableSchedule = executionContext.Result.ShouldDisableSchedule;
                ScheduledBackgroundTaskOptions scheduledArgs = null;
                // Example of the check below: a next ScheduledTime of 12:05 against an EndTime of
                // 12:00 disables the schedule. A null EndTime makes the lifted comparison false,
                // so there is no end bound.
                if (!disableSchedule)
                {
                    // The scheduler is built from the schedule's type string. Its resolution is
                    // looked up by that string and the scheduler's runtime type, and its
                    // configuration is read from the schedule before it is asked for this run's
                    // next execution options.
                    var scheduler = this._services.SchedulerFactory.Create(schedule.ScheduleType);
                    var schedulerType = scheduler.GetType();
                    var resolution = SchedulerResolutionCache.GetOrAdd(schedule.ScheduleType, schedulerType);
                    var scheduleConfig = resolution.ResolveConfiguration(schedule, schedulerType);
                    ScheduleArgs scheduleArgs = new(executionContext);
                    scheduledArgs = await resolution.InvokeGetNextExecutionOptionsAsync(scheduler, schedule, scheduleConfig, scheduleArgs);

                    // we disable the schedule if it's triggers are no longer valid or we are past the schedule endTime
                    disableSchedule = scheduledArgs == null ||
                        !scheduledArgs.ScheduledTime.HasValue ||
                        scheduledArgs.ScheduledTime > schedule?.EndTime;
                }

                // The finally fires the after-I/O hook on both paths: after disabling, even if
                // SetEnabledAsync throws, and before enqueueing.
                try
                {
                    if (disableSchedule)
                    {
                        await this._scheduleService.SetEnabledAsync(executionContext.TaskInfo.ScheduleId.Value, false);
                        return;
                    }
                }
                finally
                {
                    if (this.ConcurrencyInterceptor != null)
                        await this.ConcurrencyInterceptor.OnAfterIOAsync("HandleTaskCompletedAsync", executionContext);
                }

                // scheduledArgs is non-null here because disableSchedule stayed false. If its
                // Arguments are set, they are serialized and replace the schedule's stored
                // Arguments; otherwise the stored value is reused. CancellationToken.None makes
                // this enqueue uncancellable.
                await this._taskService.EnqueueAsync(schedule.HandlerType,
                    scheduledArgs.Arguments != null ? SerializationHelper.Serialize(scheduledArgs.Arguments) : schedule.Arguments,
                    scheduledArgs,
                    CancellationToken.None);
            }
        }
    }
}
