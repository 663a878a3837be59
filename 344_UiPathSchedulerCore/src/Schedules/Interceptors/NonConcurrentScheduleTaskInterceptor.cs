/*
 * Gates the start and completion of scheduled background tasks on per-schedule state in the
 * schedule store, and after a finished scheduled run either disables its schedule or enqueues the
 * next run. Tasks that are not scheduled pass through untouched. HandleTaskStartingAsync picks
 * Execute, Delete or a ten-second Defer. HandleTaskCompletingAsync records in the store that the
 * run finished and saves the outcome under "System.CompletingSuccessful" in the context
 * properties. HandleTaskCompletedAsync reads and removes that flag. The optional
 * ConcurrencyInterceptor hooks are called around the lock and IO phases of each step.
 */
using System;
using System.Threading.Tasks;
using NLog;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Extensions;
using UiPath.Scheduler.Core.ComponentResolution;
using UiPath.Scheduler.Core.Exceptions;
using UiPath.Scheduler.Core.Serialization;

namespace UiPath.Scheduler.Core.Schedules.Interceptors;

public class
    NonConcurrentScheduleTaskInterceptor<TTask, TSchedule> : IBackgroundTaskInterceptor<TTask>
    where TTask : class, IBackgroundTaskInfo, new()
    where TSchedule : class, IScheduleInfo, new()
{
    /// <summary>
    /// The logger is named after the namespace of the open generic type, so every closed
    /// TTask/TSchedule combination logs under one logger name.
    /// </summary>
    protected static readonly NLog.ILogger _logger = LogManager.GetLogger(typeof(NonConcurrentScheduleTaskInterceptor<,>).Namespace);

    private readonly IBackgroundTaskService<TTask> _taskService;
    private readonly IBackgroundTaskScheduleService<TTask, TSchedule> _scheduleService;
    private readonly IBackgroundTaskScheduleStore<TSchedule> _schedulesStore;
    private readonly IBackgroundTaskServices _services;

    public NonConcurrentScheduleTaskInterceptor(
        IBackgroundTaskService<TTask> taskService,
        IBackgroundTaskScheduleService<TTask, TSchedule> scheduleService,
        IBackgroundTaskScheduleStore<TSchedule> schedulesStore,
        IBackgroundTaskServices services
    )
    {
        _taskService = taskService;
        _scheduleService = scheduleService;
        _schedulesStore = schedulesStore;
        _services = services;
    }

    public int OrderNo => 0;

    /// <summary>
    /// Left null, no hooks run; every call site null-checks it before invoking a hook.
    /// </summary>
    internal IConcurrencyInterceptor ConcurrencyInterceptor { get; set; }

    public async Task<BackgroundTaskActionResult> HandleTaskStartingAsync(
        BackgroundTaskExecutionContext executionContext
    )
    {
        // Only scheduled tasks reach the ScheduleId.Value reads below.
        if (!executionContext.TaskInfo.IsScheduledTask()) return BackgroundTaskActionResult.Execute;

        if (ConcurrencyInterceptor != null) await ConcurrencyInterceptor.OnBeforeLockAsync("HandleTaskStartingAsync", executionContext);

        // With this flag set, only a store lock is tried and there is no existence check, so a
        // failed lock always ends in Defer, never Delete.
        if (executionContext.QueueConfig.DisableSchedulesNonConcurrentExecutionCheck)
        {
            var lockAcquired = await _schedulesStore.AcquireLockAsync(executionContext.TaskInfo.ScheduleId.Value);
            if (lockAcquired)
            {
                if (ConcurrencyInterceptor != null)
                {
                    await ConcurrencyInterceptor.OnAfterLockAsync("HandleTaskStartingAsync", executionContext);
                    await ConcurrencyInterceptor.OnBeforeIOAsync("HandleTaskStartingAsync", executionContext);
                }
                return BackgroundTaskActionResult.Execute;
            }
        }
        else
        {
            // A true result marks this schedule as executing and lets this task run; false means
            // the schedule could not be marked.
            var setNonConcurrentExecutingResult = await _schedulesStore.SetNonConcurrentExecutingAsync(executionContext.TaskInfo.ScheduleId.Value);
            if (setNonConcurrentExecutingResult)
            {
                if (ConcurrencyInterceptor != null)
                {
                    await ConcurrencyInterceptor.OnAfterLockAsync("HandleTaskStartingAsync", executionContext);
                    await ConcurrencyInterceptor.OnBeforeIOAsync("HandleTaskStartingAsync", executionContext);
                }
                return BackgroundTaskActionResult.Execute;
            }

            // When the schedule cannot be marked, a schedule that no longer exists gets its task
            // deleted instead of deferred again.
            var scheduleExists = await _schedulesStore.ScheduleExistsAsync(executionContext.TaskInfo.ScheduleId.Value);
            if (!scheduleExists) return BackgroundTaskActionResult.Delete;
        }

        // Reached when the lock or mark failed and the task was not deleted; the task is retried
        // ten seconds after the current time.
        return BackgroundTaskActionResult.Defer(SystemTime.UtcNow.AddSeconds(10));
    }

    public async Task HandleTaskStartedAsync(BackgroundTaskExecutionContext executionContext)
    {
        // Closes the IO phase opened by OnBeforeIOAsync in HandleTaskStartingAsync.
        if (ConcurrencyInterceptor != null) await ConcurrencyInterceptor.OnAfterIOAsync("HandleTaskStartedAsync", executionContext);
    }

    public async Task HandleTaskCompletingAsync(BackgroundTaskExecutionContext executionContext)
    {
        if (!executionContext.TaskInfo.IsScheduledTask()) return;

        if (ConcurrencyInterceptor != null) await ConcurrencyInterceptor.OnBeforeLockAsync("HandleTaskCompletingAsync", executionContext);

        // The outcome is passed to HandleTaskCompletedAsync through the context properties, not
        // returned.
        bool completingSuccessful = false;
        if (executionContext.QueueConfig.DisableSchedulesNonConcurrentExecutionCheck)
        {
            var lockAcquired = await _schedulesStore.AcquireLockAsync(executionContext.TaskInfo.ScheduleId.Value);
            // A failed lock throws with the schedule id as the message, so the completion flag
            // below is never stored.
            if (!lockAcquired) throw new LockAcquireException(executionContext.TaskInfo.ScheduleId.Value.ToString());
            completingSuccessful = true;
        }
        else
        {
            // Returns false when the store does not record the completion, and
            // HandleTaskCompletedAsync then logs a warning.
            completingSuccessful = await _schedulesStore.SetNonConcurrentCompletedAsync(
                executionContext.TaskInfo.ScheduleId.Value,
                executionContext.CompletionCancellationToken
            );
        }

        if (ConcurrencyInterceptor != null) await ConcurrencyInterceptor.OnAfterLockAsync("HandleTaskCompletingAsync", executionContext);
        // The flag is stored only for runs with a final status, the same condition
        // HandleTaskCompletedAsync checks before reading it.
        if (executionContext.HasFinalStatus()) executionContext.ContextProperties.SetBool("System.CompletingSuccessful", completingSuccessful);
    }

    public async Task HandleTaskCompletedAsync(BackgroundTaskExecutionContext executionContext)
    {
        if (executionContext.TaskInfo.IsScheduledTask() && executionContext.HasFinalStatus())
        {
            if (ConcurrencyInterceptor != null) await ConcurrencyInterceptor.OnBeforeIOAsync("HandleTaskCompletedAsync", executionContext);

            // Stays null when no flag was stored, for example when the completing step threw.
            bool? completingSuccessful = null;
            if (executionContext.ContextProperties.TryGetBool("System.CompletingSuccessful", out var completingSuccessful_bool))
            {
                completingSuccessful = completingSuccessful_bool;
                if (!completingSuccessful_bool)
                {
                    _logger.Warn($"Completion lock could not be acquired for task ({executionContext.TaskInfo.GetLogInfo()})");                    
                }
                // The flag is removed once read, so a later pass on this context cannot see a
                // stale value.
                executionContext.ContextProperties.TryRemove("System.CompletingSuccessful");
            }

            var schedule = await _schedulesStore.GetAsync(executionContext.TaskInfo.ScheduleId.Value, false,
                ct: executionContext.CompletionCancellationToken);
            // Example: with NonConcurrentScheduleNextOnlyOnCompletingSuccessful on and a null or
            // false flag, no next run is scheduled and the schedule stays enabled.
            if (schedule?.Enabled == true && (!executionContext.QueueConfig.NonConcurrentScheduleNextOnlyOnCompletingSuccessful || completingSuccessful == true))
            {
                var disable = executionContext.Result.ShouldDisableSchedule;
                ScheduledBackgroundTaskOptions options = null;
                if (!disable)
                {
                    var scheduler = _services.SchedulerFactory.Create(schedule.ScheduleType);
                    var schedulerType = scheduler.GetType();
                    // The resolution is cached per pair of schedule type and scheduler type, then
                    // used to build the configuration and call the scheduler.
                    var resolution = SchedulerResolutionCache.GetOrAdd(schedule.ScheduleType, schedulerType);
                    var scheduleConfiguration = resolution.ResolveConfiguration(schedule, schedulerType);
                    var args = new ScheduleArgs(executionContext);
                    options = await resolution.InvokeGetNextExecutionOptionsAsync(scheduler, schedule, scheduleConfiguration,
                        args, executionContext.CompletionCancellationToken);
                    // A null EndTime makes the lifted comparison false, so an open-ended schedule
                    // is disabled only for missing options or a missing time.
                    disable = options == null || options.ScheduledTime == null || options.ScheduledTime > schedule?.EndTime;
                }

                // The finally block runs the after-IO hook whether the schedule is disabled, the
                // disable call throws, or no disable is needed.
                try
                {
                    if (disable)
                    {
                        await _scheduleService.SetEnabledAsync(executionContext.TaskInfo.ScheduleId.Value, false,
                            ct: executionContext.CompletionCancellationToken);
                        return;
                    }
                }
                finally
                {
                    if (ConcurrencyInterceptor != null) await ConcurrencyInterceptor.OnAfterIOAsync("HandleTaskCompletedAsync", executionContext);
                }

                // Options is non-null here because disable was false. Arguments from the options
                // are serialized when present; otherwise the schedule's stored arguments are
                // reused.
                _ = await _taskService.EnqueueAsync(schedule.HandlerType,
                    options.Arguments != null ? SerializationHelper.Serialize(options.Arguments) : schedule.Arguments,
                    options, executionContext.CompletionCancellationToken);
            }
        }
    }
}
