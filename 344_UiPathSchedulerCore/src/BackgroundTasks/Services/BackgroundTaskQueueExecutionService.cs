/*
 * Drains the working queue in BackgroundTaskServiceState and starts each task on its own
 * thread-pool task, with a semaphore limiting concurrent execution to MaxDOP. The dispatch loop
 * tracks in-flight workers in _processingCount under _syncRoot and pauses at twice MaxDOP. Each
 * worker waits for the scheduled time, takes a slot, rechecks status and the execution filter,
 * then hands off to the task runner. Tasks that do not run are deferred, cancelled, released to
 * the store or, while stopping, parked in a cleanup queue. On shutdown the loop awaits in-flight
 * workers through a completion source. The semaphore and completion source come from
 * CreateExecutionResources and must exist before the loop starts.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks.Extensions;
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.Core.Services;
using UiPath.Scheduler.Core.Threading;

namespace UiPath.Scheduler.Core.BackgroundTasks.Services
{
    public class BackgroundTaskQueueExecutionService : BaseRunnableService
    {
        private readonly IBackgroundTaskServices _services;
        private readonly IBackgroundTaskExecutionFilter _executionFilter;
        /// <summary>
        /// Ids of tasks dropped while stopping; InternalEndExecuteAsync releases them to the store
        /// in bulk.
        /// </summary>
        private readonly ConcurrentQueue<long> _cleanupQueue = new ConcurrentQueue<long>();
        private readonly object _syncRoot = new object();

        /// <summary>
        /// Dispatched workers not yet finished, including those still waiting on schedule or
        /// semaphore. It is incremented and decremented only under _syncRoot.
        /// </summary>
        private volatile int _processingCount;
        private SemaphoreSlim _maxDOPSemaphore;
        /// <summary>
        /// Completed by the worker that brings the count to zero after cancellation, so
        /// OnExecuteAsync can await outstanding work.
        /// </summary>
        private TaskCompletionSource<bool> _tcs;

        public BackgroundTaskQueueExecutionService(IBackgroundTaskQueueConfig queueConfig, IBackgroundTaskQueueStore queueStore, BackgroundTaskServiceState serviceState, IBackgroundTaskRunnerService taskRunner, IBackgroundTaskServices services)
        {
            QueueConfig = queueConfig;
            QueueStore = queueStore;
            TaskRunner = taskRunner;
            ServiceState = serviceState;
            _services = services;
            _executionFilter = services.ExecutionFilter ?? DefaultBackgroundTaskExecutionFilter.Instance;
        }

        internal IBackgroundTaskQueueConfig QueueConfig { get; }
        internal IBackgroundTaskQueueStore QueueStore { get; }
        internal IBackgroundTaskRunnerService TaskRunner { get; }
        internal BackgroundTaskServiceState ServiceState { get; }

        protected override async Task OnExecuteAsync(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                // In-flight work may reach twice MaxDOP, because waiting workers count too.
                // Example: MaxDOP 8 on 4 processors pauses for twice the expected duration before
                // rechecking.
                if (_processingCount >= QueueConfig.MaxDOP * 2)
                {
                    var delay = QueueConfig.MinExpectedTaskDuration;
                    await Task.Delay(TimeSpan.FromMilliseconds(delay.TotalMilliseconds * Math.Max(1, QueueConfig.MaxDOP / PlatformHelper.ProcessorCount)), ct).TryCompleteAsync(ct);

                    continue;
                }

                // A false result loops back to the cancellation check.
                if (!ServiceState.WorkingQueue.TryDequeue(out var backgroundTask, ct))
                {
                    continue;
                }

                var serviceStopping = false;
                var filterRunTask = false;
                // Cancellation is checked and the count incremented under one lock. Once
                // cancellation is seen no more work is counted, so a count of zero after
                // cancellation means every worker has finished.
                lock (_syncRoot)
                {
                    serviceStopping = ct.IsCancellationRequested;
                    if (!serviceStopping)
                    {
                        filterRunTask = true;
                        _processingCount++;
                    }
                }

                if (!filterRunTask)
                {
                    // Reached only when cancellation was observed, so the id is parked in the
                    // cleanup queue and the loop exits.
                    await ReleaseAcquiredTaskAsync(backgroundTask, BackgroundTaskActionResult.Release, serviceStopping);
                    if (serviceStopping)
                    {
                        break;
                    }
                    continue;
                }

                // When configured, the worker starts without the caller's ExecutionContext and its
                // AsyncLocal values. A null from the conditional makes the using a no-op.
                using (QueueConfig.SuppressExecutionContextFlow ? (IDisposable)ExecutionContext.SuppressFlow() : null)
                {
                    // Create a new task to avoid blocking on the current task execution to proceed to the next items in the queue.
                    Task.Run(() => TryExecuteTaskAsync(backgroundTask, ct));
                }
            }

            // Any counted worker left means waiting on _tcs, which the last finishing worker
            // completes.
            var hasProcessingTasks = false;
            lock (_syncRoot)
            {
                hasProcessingTasks = _processingCount > 0;
            }

            if (hasProcessingTasks)
            {
                await _tcs.Task;
            }
        }

        protected async Task TryExecuteTaskAsync(IBackgroundTaskInfo backgroundTask, CancellationToken ct)
        {
            // Decides in finally between returning the semaphore slot and handing the task back.
            var slotAcquired = false;
            try
            {
                try
                {
                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }

                    // Both waits are cancellable. If either ends early, or the method returns on
                    // cancellation above, the task never runs and the finally block hands it back.
                    if (await WaitUntilScheduledAsync(backgroundTask, ct) && await _maxDOPSemaphore.WaitAsync(ct).TryCompleteAsync(ct))
                    {
                        slotAcquired = true;
                        await InternalExecuteTaskAsync(backgroundTask, ct);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and swallowed because nothing awaits this task.
                    _logger.Error(ex, $"{GetServiceInfo()} has encountered an unhandled exception while executing task ({backgroundTask.GetLogInfo()})");
                }
            }
            finally
            {
                try
                {
                    if (slotAcquired)
                    {
                        _maxDOPSemaphore.Release();
                    }
                    else
                    {
                        // With cancellation requested the id goes to the cleanup queue; otherwise
                        // the store is asked to release the task.
                        await ReleaseAcquiredTaskAsync(backgroundTask, BackgroundTaskActionResult.Release, ct.IsCancellationRequested);
                    }
                }
                finally
                {
                    // Always decremented, even if the release above throws. The worker that
                    // reaches zero after cancellation unblocks the dispatch loop.
                    lock (_syncRoot)
                    {
                        _processingCount--;
                        if (_processingCount == 0 && ct.IsCancellationRequested && !_tcs.Task.IsCompleted)
                        {
                            _tcs.TrySetResult(true);
                        }
                    }
                }
            }
        }

        protected internal async Task<BackgroundTaskResult> InternalExecuteTaskAsync(IBackgroundTaskInfo backgroundTask, CancellationToken ct = default)
        {
            // Only an Acquired task with an owner may run; any other gets an InvalidTaskStatus
            // result without touching the store.
            if (backgroundTask.Status != BackgroundTaskStatus.Acquired || backgroundTask.AcquiredBy == null)
            {
                _logger.Error($"{GetServiceInfo()} denied task execution due to invalid task status ({backgroundTask.GetLogInfo()})");
                return BackgroundTaskResult.InvalidTaskStatus();
            }

            var filterExecuteResult = BackgroundTaskActionResult.Execute;
            // The filter is checked again after the scheduling and semaphore waits. On
            // cancellation the result stays Execute, which ReleaseAcquiredTaskAsync treats as a
            // plain release.
            if (ct.IsCancellationRequested || (filterExecuteResult = await _executionFilter.CanExecuteTaskAsync(ServiceState, backgroundTask)).Action != BackgroundTaskAction.Execute)
            {
                return await ReleaseAcquiredTaskAsync(backgroundTask, filterExecuteResult, serviceStopping: false);
            }

            // The context is disposed once ExecuteAsync finishes, including when it throws.
            using var executionContext = TaskRunner.InitializeExecutionContext(backgroundTask, ct);
            return await TaskRunner.ExecuteAsync(executionContext);
        }

        /// <summary>
        /// Release paths return Continue. A Defer with no scheduled time falls to the default store
        /// release.
        /// </summary>
        protected async Task<BackgroundTaskResult> ReleaseAcquiredTaskAsync(IBackgroundTaskInfo backgroundTask, BackgroundTaskActionResult filterExecuteResult, bool serviceStopping)
        {
            if (serviceStopping)
            {
                _cleanupQueue.Enqueue(backgroundTask.Id);
                return BackgroundTaskResult.Continue();
            }

            switch (filterExecuteResult.Action)
            {
                case BackgroundTaskAction.Defer when filterExecuteResult.DeferredScheduledTime != null:
                    return await TaskRunner.SetDefferedAsync(backgroundTask, filterExecuteResult.DeferredScheduledTime);

                case BackgroundTaskAction.Cancel:
                    return await TaskRunner.SetResultAsync(backgroundTask, BackgroundTaskResult.Canceled(new Exception(backgroundTask.TaskCancelledByExecutionFilterMessage())));

                default:
                    await QueueStore.ReleaseAcquiredForExecutionAsync(backgroundTask).TryInvokeAsync().LogErrorIfFailed(_logger, $"{GetServiceInfo()} failed while invoking {nameof(IBackgroundTaskQueueStore.ReleaseAcquiredForExecutionAsync)}");
                    return BackgroundTaskResult.Continue();
            }
        }

        protected override async Task InternalEndExecuteAsync()
        {
            // Gathers parked ids and tasks still in the working queue, then releases them in one
            // store call; with both queues empty it returns at once.
            if (_cleanupQueue.Count == 0 && ServiceState.WorkingQueue.Count == 0)
            {
                return;
            }

            var tasksToRelease = new List<long>(_cleanupQueue.Count + ServiceState.WorkingQueue.Count);
            while (_cleanupQueue.Count > 0 && _cleanupQueue.TryDequeue(out var id))
            {
                tasksToRelease.Add(id);
            }

            while (ServiceState.WorkingQueue.Count > 0 && ServiceState.WorkingQueue.TryDequeue(out var backgroundTask))
            {
                tasksToRelease.Add(backgroundTask.Id);
            }

            await QueueStore.ReleaseAcquiredForExecutionAsync(tasksToRelease).TryInvokeAsync().LogErrorIfFailed(_logger, $"{GetServiceInfo()} failed while invoking {nameof(IBackgroundTaskQueueStore.ReleaseAcquiredForExecutionAsync)}");
        }

        protected override void CreateExecutionResources()
        {
            base.CreateExecutionResources();

            // RunContinuationsAsynchronously keeps the awaiting loop from resuming inline inside
            // the worker's lock when TrySetResult is called.
            _tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Slot count equals MaxDOP, bounding concurrent InternalExecuteTaskAsync calls.
            _maxDOPSemaphore = new SemaphoreSlim(QueueConfig.MaxDOP);
        }

        protected override void CleanupExecutionResources()
        {
            base.CleanupExecutionResources();

            _maxDOPSemaphore.Dispose();
        }

        protected override string GetServiceInfo()
        {
            return this.GetServiceInfoForQueueConfig(QueueConfig);
        }

        /// <summary>
        /// Returns true once the scheduled time has passed and false when a delay is cancelled.
        /// With ExecutionGuaranteedAfterScheduledTime off it waits once and returns. With it on, it
        /// rereads the scheduled time after each delay, for up to three delays, and after the third
        /// returns true unless cancelled. Example: a task 5 s ahead delays 5 s, loops, and returns
        /// true once the clock has passed.
        /// </summary>
        private async Task<bool> WaitUntilScheduledAsync(IBackgroundTaskInfo backgroundTask, CancellationToken ct)
        {
            var attempt = 0;
            var executionGuaranteedAfterScheduledTime = QueueConfig.ExecutionGuaranteedAfterScheduledTime;
            do
            {
                var scheduledTime = backgroundTask.ScheduledTime;
                var delay = scheduledTime.Subtract(SystemTime.UtcNow);
                if (delay.TotalMilliseconds <= 0)
                {
                    return true;
                }

                if (!await Task.Delay(delay, ct).TryCompleteAsync(ct))
                {
                    return false;
                }

                //rare case - in attempt to guarantee task execution: if it finished earlier than expected we check on job scheduled time until we make sure it has permission to run.
                if (!executionGuaranteedAfterScheduledTime || ct.IsCancellationRequested)
                {
                    break;
                }
            }
            while (++attempt < 3);

            return !ct.IsCancellationRequested;
        }
    }
}
