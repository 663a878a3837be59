/*
 * Runs acquired background tasks from a shared working queue with a cap on how many run at once,
 * and records each outcome in the queue store. OnExecuteAsync dequeues tasks and starts each one
 * in its own ExecuteTaskAsync on the thread pool. ExecuteTaskAsync waits until the task's
 * scheduled time, takes a slot from the MaxDOP semaphore and calls InternalExecuteTaskAsync, which
 * marks the task Running, runs it and stores success, deferral or fault. _processingCount, guarded
 * by _syncRoot, counts tasks between dequeue and finish so that stopping can wait for them through
 * _tcs. Tasks that cannot run are released back to the store, or held in _cleanupQueue while
 * stopping and released in one batch by InternalEndExecuteAsync.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks.Extensions;
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public class BackgroundTasksQueueExecutionService : BaseRunnableService
    {
        /// <summary>
        /// Ids of acquired tasks that were given up while the service was stopping;
        /// InternalEndExecuteAsync releases them together with whatever is left in the working
        /// queue.
        /// </summary>
        private readonly ConcurrentQueue<long> _cleanupQueue = new ConcurrentQueue<long>();
        private readonly object _syncRoot = new object();
        /// <summary>
        /// Counts tasks from dequeue until their ExecuteTaskAsync finishes, including tasks still
        /// waiting for their scheduled time or a semaphore slot. It is changed only under
        /// _syncRoot.
        /// </summary>
        private volatile int _processingCount;
        /// <summary>
        /// Limits concurrent InternalExecuteTaskAsync calls to MaxDOP; it is recreated on each run
        /// by CreateExecutionResources and disposed by CleanupExecutionResources.
        /// </summary>
        private SemaphoreSlim _maxDOPSemaphore;
        /// <summary>
        /// Completed by the last finishing task after cancellation, so OnExecuteAsync can wait for
        /// in-flight work before returning.
        /// </summary>
        private TaskCompletionSource<bool> _tcs;

        public BackgroundTasksQueueExecutionService(
            IBackgroundTasksQueueConfig queueConfig,
            IBackgroundTasksQueueStore queueStore,
            BackgroundTasksServiceState serviceState,
            IBackgroundTasksRunnerService taskRunner,
            IUnitOfWorkFactory unitOfWorkFactory)
        {
            QueueConfig = queueConfig;
            QueueStore = queueStore;
            TaskRunner = taskRunner;
            UnitOfWorkFactory = unitOfWorkFactory;
            ServiceState = serviceState;
        }


        internal IBackgroundTasksQueueConfig QueueConfig { get; }
        internal IBackgroundTasksQueueStore QueueStore { get; }
        internal IBackgroundTasksRunnerService TaskRunner { get; }
        internal IUnitOfWorkFactory UnitOfWorkFactory { get; }
        internal BackgroundTasksServiceState ServiceState { get; }
        /// <summary>
        /// Optional hooks; each call is null-checked and wrapped in TryInvokeAsync.
        /// </summary>
        internal IBackgroundTasksExecutionInterceptor Interceptor { get; set; }


        protected override async Task OnExecuteAsync(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                // Back-pressure: no more than MaxDOP * 2 tasks are dequeued ahead of completion.
                // The pause scales with MaxDOP per processor, using integer division: MaxDOP 8 on
                // 4 processors with a 100 ms minimum duration gives 100 * 2 = 200 ms, while MaxDOP
                // 3 on 4 processors gives 3 / 4 = 0, raised to 1, so 100 ms.
                if (_processingCount >= QueueConfig.MaxDOP * 2)
                {
                    // also delay so other threads can execute and complete tasks
                    // adjust the delay with dop vs number of processors
                    await Task.Delay(
                        TimeSpan.FromMilliseconds(
                            QueueConfig.MinExpectedTaskDuration.TotalMilliseconds
                            * Math.Max(1, QueueConfig.MaxDOP / PlatformHelper.ProcessorCount)), ct)
                        .TryCompleteAsync(ct);
                    continue;
                }

                // When nothing was dequeued the loop returns to its cancellation check.
                if (!ServiceState.WorkingQueue.TryDequeue(out var backgroundTask, ct))
                {
                    continue;
                }

                var serviceStopping = false;
                var doNotScheduleTask = false;
                // The cancellation check and the increment share the lock used by the decrement
                // and the final wait check. This keeps the counter consistent with the decision to
                // stop.
                lock (_syncRoot)
                {
                    serviceStopping = ct.IsCancellationRequested;
                    if (!serviceStopping && !ServiceState.MaintenanceModeState.IsInMaintenance(backgroundTask))
                    {
                        // Despite its name, true here means the task will be started.
                        doNotScheduleTask = true;
                        _processingCount++;
                    }
                }

                if (!doNotScheduleTask)
                {
                    // While stopping, the task only goes into _cleanupQueue, and the loop ends.
                    // Otherwise a task in maintenance is released to the store at once.
                    await ReleaseAcquiredTaskAsync(backgroundTask, serviceStopping);
                    if (serviceStopping) break;
                    continue;
                }

#pragma warning disable 4014
                // The task is not awaited, so the loop can keep dequeuing. The counter was already
                // raised, and ExecuteTaskAsync lowers it in its outer finally.
                Task.Run(() => ExecuteTaskAsync(backgroundTask, ct));
#pragma warning restore 4014
            }

            var waitForStop = false;
            lock (_syncRoot)
            {
                // With nothing in flight, no task would ever complete _tcs, so the wait is
                // skipped.
                waitForStop = _processingCount > 0;
            }
            if (waitForStop) await _tcs.Task;
        }

        /// <summary>
        /// Runs one dequeued task on a pool thread. If it never gets a semaphore slot
        /// (cancellation, maintenance, or an interrupted delay or wait), the inner finally releases
        /// the acquired task instead.
        /// </summary>
        protected async Task ExecuteTaskAsync(IBackgroundTaskInfo backgroundTask, CancellationToken ct)
        {
            try
            {
                var semaphoreAcquired = false;
                try
                {
                    if (ct.IsCancellationRequested || ServiceState.MaintenanceModeState.IsInMaintenance(backgroundTask))
                    {
                        return;
                    }

                    var utcNow = SystemTime.UtcNow;
                    // A past or current scheduled time gives a non-positive value and skips the
                    // delay. A task due in 500 ms waits 500 ms first.
                    var executeAfter = backgroundTask.ScheduledTime.Subtract(utcNow);
                    if ((executeAfter.TotalMilliseconds <= 0
                         || await Task.Delay(executeAfter, ct).TryCompleteAsync(ct))
                        && await _maxDOPSemaphore.WaitAsync(ct).TryCompleteAsync(ct))
                    {
                        semaphoreAcquired = true;
                        await InternalExecuteTaskAsync(backgroundTask, ct);
                    }
                }
                finally
                {
                    // The slot is returned only if it was taken. Otherwise the task never reached
                    // InternalExecuteTaskAsync and must be released.
                    if (semaphoreAcquired)
                    {
                        _maxDOPSemaphore.Release();
                    }
                    else
                    {
                        await ReleaseAcquiredTaskAsync(backgroundTask, ct.IsCancellationRequested);
                    }
                }
            }
            finally
            {
                lock (_syncRoot)
                {
                    _processingCount--;
                    // Only the task that brings the counter to zero after cancellation wakes the
                    // stopping OnExecuteAsync.
                    if (_processingCount == 0 && ct.IsCancellationRequested && !_tcs.Task.IsCompleted)
                    {
                        _tcs.TrySetResult(true);
                    }
                }
            }
        }

        /// <summary>
        /// Needs a task in Acquired status with an owner. It switches the task to Running and then
        /// runs it inside an execution context and execution scope. The returned result tells the
        /// caller whether the task succeeded, was deferred, failed, or was refused.
        /// </summary>
        protected internal async Task<BackgroundTaskResult> InternalExecuteTaskAsync(
            IBackgroundTaskInfo backgroundTask,
            CancellationToken ct)
        {
            var taskLogInfo = backgroundTask.GetLogInfo();
            if (backgroundTask.Status != BackgroundTaskStatus.Acquired
                || backgroundTask.AcquiredBy == null)
            {
                _logger.Error($"{GetServiceInfo()} denied task execution due to invalid task status ({taskLogInfo})");
                return BackgroundTaskResult.InvalidTaskStatus();
            }

            AsyncResult<bool> setRunning;
            // Cancellation or maintenance gives a canceled result, and the task is handed back
            // rather than marked Running.
            if (ct.IsCancellationRequested || ServiceState.MaintenanceModeState.IsInMaintenance(backgroundTask))
            {
                setRunning = AsyncResult<bool>.Canceled;
            }
            else
            {
                setRunning = await QueueStore
                    .SetRunningAsync(backgroundTask, ct)
                    .TryInvokeAsync(ct)
                    .LogErrorIfFailed(_logger, $"{GetServiceInfo()} failed while invoking SetRunningAsync");
            }

            if (!setRunning.Result)
            {
                if (setRunning.IsCanceled)
                {
                    // false forces an immediate store release even during shutdown, since the task
                    // is already out of the working queue.
                    await ReleaseAcquiredTaskAsync(backgroundTask, false);
                    return BackgroundTaskResult.Continue();
                }

                if (Interceptor != null)
                {
                    // The store refused or failed the Running transition, so the task is not run.
                    await Interceptor.OnTaskSetRunningFailed(backgroundTask, setRunning).TryInvokeAsync();
                }
                return BackgroundTaskResult.InvalidTaskStatus();
            }

            using (var executionContext = TaskRunner.InitializeExecutionContext(backgroundTask, ct))
            {
                // Stays Ok only when ExecuteAsync is never reached or throws. A non-successful
                // result from ExecuteAsync falls through to the Continue or fault handling below.
                var taskResult = BackgroundTaskResult.Ok;
                using (var uow = executionContext.BeginExecutionScope())
                {
                    try
                    {
                        taskResult = await TaskRunner.ExecuteAsync(backgroundTask, executionContext.CancellationToken);

                        if (taskResult.IsCompletedSuccessfully)
                        {
                            // Uses a default token so that recording success is not cut short by
                            // the execution token.
                            var setSuccessful = await QueueStore
                                .SetSuccessfulAsync(backgroundTask, default)
                                .TryInvokeAsync()
                                .LogErrorIfFailed(_logger, $"{GetServiceInfo()} failed while invoking SetSuccessfulAsync");

                            _logger.Debug($"Task execution successfully completed ({taskLogInfo})");
                            if (Interceptor != null)
                            {
                                await Interceptor.OnTaskExecuteSuccessufully(backgroundTask).TryInvokeAsync();
                            }
                            // The scope is completed only if the store confirmed success;
                            // otherwise it is disposed without CompleteAsync.
                            if (setSuccessful.IsCompletedSuccessfully && setSuccessful.Result && uow != null)
                            {
                                await uow.CompleteAsync(default);
                            }

                            return taskResult;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions become a failed result that carries whether the execution
                        // token was canceled, so they flow into the same fault path.
                        taskResult = BackgroundTaskResult.Failed(ex, executionContext.CancellationToken.IsCancellationRequested, true);
                    }
                    finally
                    {
                        // Runs on the success, failure and exception paths, before the scope is
                        // disposed.
                        executionContext.SetResult(taskResult);
                    }
                }

                // A deferred task returns to the store with its continuation time so it can be
                // picked up again later.
                if (taskResult.Status == BackgroundTaskResultStatus.Continue)
                {
                    await QueueStore
                        .ReleaseRunningAsync(backgroundTask, taskResult.ContinuationScheduledTime, default)
                        .TryInvokeAsync()
                        .LogErrorIfFailed(_logger, $"{GetServiceInfo()} failed while invoking ReleaseRunningAsync");

                    _logger.WarnException(taskResult.Exception, $"Task execution stopped and scheduled to be resumed later ({taskLogInfo})");
                    if (Interceptor != null)
                    {
                        await Interceptor.OnTaskExecuteDeferred(backgroundTask, taskResult).TryInvokeAsync();
                    }

                    return taskResult;
                }

                // Every other outcome is stored as faulted, with the timeout flag and whether to
                // retry.
                await QueueStore
                    .SetFaultedAsync(backgroundTask, executionContext.IsTimeoutCancellation, taskResult.ShouldRetry, default)
                    .TryInvokeAsync()
                    .LogErrorIfFailed(_logger, $"{GetServiceInfo()} failed while invoking SetFaultedAsync");

                if (taskResult.ShouldRetry && taskResult.LogException)
                {
                    _logger.Exception(taskResult.Exception, $"Task execution failed {(executionContext.IsTimeoutCancellation ? "with timeout " : string.Empty)}and was retried ({taskLogInfo})");
                }
                else if (taskResult.LogException)
                {
                    _logger.Exception(taskResult.Exception, $"Task execution failed {(executionContext.IsTimeoutCancellation ? "with timeout " : string.Empty)}({taskLogInfo})");
                }

                if (Interceptor != null)
                {
                    await Interceptor.OnTaskExecuteFaulted(backgroundTask, taskResult).TryInvokeAsync();
                }

                return taskResult;
            }
        }

        /// <summary>
        /// During shutdown the id is only queued for the batch release, so no store call is made
        /// per task. Otherwise the task is released at once under its AcquiredBy owner.
        /// </summary>
        protected async Task ReleaseAcquiredTaskAsync(IBackgroundTaskInfo backgroundTask, bool serviceStopping)
        {
            if (serviceStopping)
            {
                _cleanupQueue.Enqueue(backgroundTask.Id);
            }
            else
            {
                await QueueStore
                    .ReleaseAcquiredForExecutionAsync(new[] { backgroundTask.Id }, backgroundTask.AcquiredBy.Value, default)
                    .TryInvokeAsync()
                    .LogErrorIfFailed(_logger, $"{GetServiceInfo()} failed while invoking ReleaseAcquiredForExecutionAsync");
            }
        }

        /// <summary>
        /// Drains both queues into one list and releases all of them with a single store call after
        /// the loop has stopped.
        /// </summary>
        protected override async Task InternalEndExecuteAsync()
        {
            if (_cleanupQueue.Count == 0 && ServiceState.WorkingQueue.Count == 0) return;

            // The capacity is only a starting size; the queues may change while they are drained.
            var tasksToRelease = new List<long>(
                _cleanupQueue.Count
                + ServiceState.WorkingQueue.Count);

            while (_cleanupQueue.Count > 0
                   && _cleanupQueue.TryDequeue(out var backgroundTaskId))
            {
                tasksToRelease.Add(backgroundTaskId);
            }

            while (ServiceState.WorkingQueue.Count > 0
                   && ServiceState.WorkingQueue.TryDequeue(out var backgroundTask, default))
            {
                tasksToRelease.Add(backgroundTask.Id);
            }

            await QueueStore
                .ReleaseAcquiredForExecutionAsync(tasksToRelease, default)
                .TryInvokeAsync()
                .LogErrorIfFailed(_logger, $"{GetServiceInfo()} failed while invoking ReleaseAcquiredForExecutionAsync");
        }

        /// <summary>
        /// A fresh completion source and semaphore are made for each run.
        /// RunContinuationsAsynchronously keeps the awaiting OnExecuteAsync from resuming inline
        /// inside the _syncRoot lock where TrySetResult is called.
        /// </summary>
        protected override void CreateExecutionResources()
        {
            base.CreateExecutionResources();

            _tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            _maxDOPSemaphore = new SemaphoreSlim(QueueConfig.MaxDOP);
        }

        protected override void CleanupExecutionResources()
        {
            base.CleanupExecutionResources();

            // The semaphore is disposed here and created again on the next run.
            _maxDOPSemaphore.Dispose();
        }

        protected override string GetServiceInfo()
        {
            // Used as the prefix of this service's log messages.
            return this.GetServiceInfoForQueueConfig(QueueConfig);
        }
    }
}
