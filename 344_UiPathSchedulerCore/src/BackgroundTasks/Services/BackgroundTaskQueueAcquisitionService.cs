/*
 * On each timer tick, pulls batches of acquired background tasks from the queue store into the
 * working queue held in BackgroundTaskServiceState. The loop runs while not cancelled and while
 * the execution filter keeps the service enabled. Each pass waits when the queue is already full
 * enough, then sizes a batch from the free room. It acquires the batch while excluding tenants the
 * filter disables and enqueues each task the filter allows. Deferred or cancelled tasks are
 * updated through the task runner, the rest go back to the store in one release call, and the
 * timer period gets random jitter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks.Interceptors;
using UiPath.Scheduler.Core.BackgroundTasks.Extensions;
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.Core.Services;
using UiPath.Scheduler.Core.Threading;

namespace UiPath.Scheduler.Core.BackgroundTasks.Services
{
    public class BackgroundTaskQueueAcquisitionService : TimedExecutionService
    {
        private static readonly Random _random = new Random();

        private readonly IBackgroundTaskQueueConfig _queueConfig;
        private readonly IBackgroundTaskQueueStore _queueStore;
        private readonly BackgroundTaskServiceState _serviceState;
        private readonly IBackgroundTaskRunnerService _taskRunner;
        private readonly IBackgroundTaskServices _services;
        private readonly IBackgroundTaskExecutionFilter _executionFilter;

        /// <summary>
        /// The base timer period is AcquireForExecutionInterval. When services supply no filter,
        /// the default filter instance is used.
        /// </summary>
        public BackgroundTaskQueueAcquisitionService(IBackgroundTaskQueueConfig queueConfig, IBackgroundTaskQueueStore queueStore, BackgroundTaskServiceState serviceState, IBackgroundTaskRunnerService taskRunner, IBackgroundTaskServices services)
            : base(queueConfig.AcquireForExecutionInterval)
        {
            _queueConfig = queueConfig;
            _queueStore = queueStore;
            _serviceState = serviceState;
            _taskRunner = taskRunner;
            _services = services;
            _executionFilter = _services.ExecutionFilter ?? DefaultBackgroundTaskExecutionFilter.Instance;
        }

        /// <summary>
        /// Optional hook called after a task lands in the working queue; its outcome is wrapped by
        /// TryInvokeAsync and not checked.
        /// </summary>
        internal IBackgroundTaskAcquisitionInterceptor Interceptor { get; set; }

        protected override async Task OnExecuteCallbackAsync(CancellationToken ct)
        {
            // Set when the queue held fewer than minAcquireSize tasks. It stays true across
            // successful batches, so a later pass that first waits on a fuller queue still
            // acquires. It is cleared only when a pass is skipped.
            var acquireMore = false;
            // Example: AcquireBatchSize 50 and MaxDOP 8 give 8, so a batch is fetched only when
            // there is room for at least 8 tasks.
            var minAcquireSize = Math.Min(_queueConfig.AcquireBatchSize, _queueConfig.MaxDOP);

            while (!ct.IsCancellationRequested && await _executionFilter.IsServiceEnabledAsync(_serviceState))
            {
                if (_serviceState.WorkingQueue.Count >= minAcquireSize)
                {
                    var delay = _queueConfig.MinExpectedTaskDuration;
                    // Back-off scales with backlog per processor. Example: a 100 ms expected
                    // duration, 32 queued tasks and 8 processors wait 400 ms. Fewer tasks than
                    // processors still wait one unit, and a cancelled delay ends the loop.
                    if (!await Task.Delay(TimeSpan.FromMilliseconds(delay.TotalMilliseconds * Math.Max(1, _serviceState.WorkingQueue.Count / PlatformHelper.ProcessorCount)), ct).TryCompleteAsync(ct))
                    {
                        break;
                    }
                }
                else
                {
                    acquireMore = true;
                }

                // Room is capped by WorkingQueueSize minus the current count. Example: size 100,
                // count 95 and batch 50 give 5, which is below a minimum of 8 and skips the
                // acquire.
                var batchSize = Math.Min(_queueConfig.AcquireBatchSize, _queueConfig.WorkingQueueSize - _serviceState.WorkingQueue.Count);
                // Skipping clears acquireMore and loops back, rechecking cancellation and the
                // filter before the next wait.
                if (!acquireMore || batchSize < minAcquireSize)
                {
                    acquireMore = false;
                    continue;
                }

                // Starts as Canceled, so cancellation or a disabled service between the checks
                // falls into the break below without logging.
                AsyncResult<IList<IBackgroundTaskInfo>> batch = AsyncResult<IList<IBackgroundTaskInfo>>.Canceled;
                if (!ct.IsCancellationRequested && await _executionFilter.IsServiceEnabledAsync(_serviceState))
                {
                    // Disabled tenant ids go to the store as an array, or null when the filter
                    // returns none.
                    var disabledId = await _executionFilter.GetTenantIdsDisabledForExecutionAsync(_serviceState);
                    batch = await _queueStore.AcquireForExecutionAsync(batchSize, disabledId == null ? null : disabledId.ToArray(), ct).TryInvokeAsync(ct);
                }

                // A failed or cancelled acquire ends this tick; only a fault is logged.
                if (batch.IsCompletedSuccessfully == false)
                {
                    if (batch.IsFaulted == true)
                    {
                        _logger.Exception(batch.Exception, $"{GetServiceInfo()} failed while invoking {nameof(IBackgroundTaskQueueStore.AcquireForExecutionAsync)}");
                    }
                    break;
                }

                // A null or empty batch ends the tick.
                if (batch.Result == null || !batch.Result.Any())
                {
                    break;
                }

                List<long> tasksToRelease = new List<long>();
                foreach (var backgroundTask in batch.Result)
                {
                    var filterExecuteResult = BackgroundTaskActionResult.Execute;
                    // The conditions short-circuit. On cancellation the filter is not asked and
                    // the result stays Execute, so the task reaches the default release branch. A
                    // non-Execute filter result or a failed enqueue also falls through to the
                    // switch.
                    if (!ct.IsCancellationRequested
                        && (filterExecuteResult = await _executionFilter.CanExecuteTaskAsync(_serviceState, backgroundTask)).Action == BackgroundTaskAction.Execute
                        && _serviceState.WorkingQueue.TryEnqueue(backgroundTask, ct))
                    {
                        if (Interceptor != null)
                        {
                            await Interceptor.OnTaskEnqueued(backgroundTask).TryInvokeAsync();
                        }

                        continue;
                    }

                    switch (filterExecuteResult.Action)
                    {
                        // A Defer without a scheduled time does not match here and is released by
                        // the default branch.
                        case BackgroundTaskAction.Defer when filterExecuteResult.DeferredScheduledTime != null:
                            await _taskRunner.SetDefferedAsync(backgroundTask, filterExecuteResult.DeferredScheduledTime);
                            break;

                        case BackgroundTaskAction.Cancel:
                            await _taskRunner.SetResultAsync(backgroundTask, BackgroundTaskResult.Canceled(new Exception(backgroundTask.TaskCancelledByExecutionFilterMessage())));
                            break;

                        default:
                            tasksToRelease.Add(backgroundTask.Id);
                            break;
                    }
                }

                // Released ids return to the store in one call; a failure is logged and the loop
                // continues.
                if (tasksToRelease.Any())
                {
                    await _queueStore.ReleaseAcquiredForExecutionAsync(tasksToRelease).TryInvokeAsync().LogErrorIfFailed(_logger, $"{GetServiceInfo()} failed while invoking {nameof(IBackgroundTaskQueueStore.ReleaseAcquiredForExecutionAsync)}");
                }
            }
        }

        protected override TimeSpan GetNextExecutionPeriod()
        {
            // Jitter example: a 1000 ms period with delta 200 yields 800 to 1199 ms, since
            // Random.Next excludes the upper bound. A negative sum falls back to the unjittered
            // period.
            var executionPeriod = base.GetNextExecutionPeriod();
            var delayOffset = _queueConfig.RandomizedAcquisitionOffsetDeltaMilliseconds;
            if (delayOffset == 0)
            {
                return executionPeriod;
            }

            var offset = TimeSpan.FromMilliseconds(_random.Next(-delayOffset, delayOffset));
            var result = executionPeriod + offset;
            return result < TimeSpan.Zero ? executionPeriod : result;
        }

        protected override string GetServiceInfo()
        {
            return this.GetServiceInfoForQueueConfig(_queueConfig);
        }
    }
}
