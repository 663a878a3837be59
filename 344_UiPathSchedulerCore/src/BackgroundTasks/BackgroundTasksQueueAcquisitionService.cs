/*
 * Pulls background tasks from the store into the shared in-memory working queue, in batches sized
 * to keep workers busy without overfilling it. The base timed service calls OnExecuteCallbackAsync
 * on the configured acquisition interval. Each call loops until cancellation, app-level
 * maintenance, a failed or empty acquisition, or an incomplete delay. Each round waits while the
 * queue is well stocked, asks the store for a batch and enqueues the tasks whose tenant is not in
 * maintenance. It then releases the IDs it could not enqueue back to the store. The queue and
 * maintenance snapshot come from the BackgroundTasksServiceState shared with the rest of the
 * service.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Extensions;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    // Call the base service's constructor explicitly!
    public class BackgroundTasksQueueAcquisitionService : TimedExecutionService
    {
        private readonly IBackgroundTasksQueueConfig _queueConfig;
        private readonly IBackgroundTasksQueueStore _queueStore;
        private readonly BackgroundTasksServiceState _serviceState;

        public BackgroundTasksQueueAcquisitionService(
            IBackgroundTasksQueueConfig queueConfig,
            IBackgroundTasksQueueStore queueStore,
            BackgroundTasksServiceState serviceState) : base(queueConfig.AcquireForExecutionInterval)
        {
            _queueConfig = queueConfig;
            _queueStore = queueStore;
            _serviceState = serviceState;
        }

        /// <summary>
        /// Optional hook awaited after each successful enqueue; its failures are absorbed by
        /// TryInvokeAsync and do not stop the batch.
        /// </summary>
        internal IBackgroundTasksAcquisitionInterceptor Interceptor { get; set; }

        protected override async Task OnExecuteCallbackAsync(CancellationToken ct)
        {
            var acquireMore = false;

            // With the default config AcquireBatchSize equals MaxDOP, so this is MaxDOP, for
            // example 16 on an 8-processor machine.
            var minAcquireSize = Math.Min(_queueConfig.AcquireBatchSize, _queueConfig.MaxDOP);

            while (!ct.IsCancellationRequested
                && !_serviceState.MaintenanceModeState.IsAppLevelMaintenanceEnabled)
            {
                // A well-stocked queue only waits here and does not set acquireMore. A round that
                // follows a successful acquisition still has acquireMore true, so it can acquire
                // again after the wait.
                if (_serviceState.WorkingQueue.Count >= minAcquireSize)
                {
                    // The wait grows with queue depth per processor: 50 ms times max(1, 40 / 8)
                    // gives 250 ms for 40 queued tasks on 8 processors.
                    var minDelayTask =
                        Task.Delay(
                            TimeSpan.FromMilliseconds(
                                _queueConfig.MinExpectedTaskDuration.TotalMilliseconds
                                * Math.Max(1, _serviceState.WorkingQueue.Count / PlatformHelper.ProcessorCount)), ct);

                    if (!await minDelayTask.TryCompleteAsync(ct)) break;
                }
                else
                {
                    acquireMore = true;
                }

                // Free room is capped by the batch size. For example, a queue size of 48 with 40
                // queued gives min(16, 8) = 8.
                var acquireCount = Math.Min(
                    _queueConfig.AcquireBatchSize, _queueConfig.WorkingQueueSize - _serviceState.WorkingQueue.Count);

                // Skips partial batches. In the 8 < 16 example nothing is fetched, and the flag is
                // reset so the next round waits first.
                if (!acquireMore || acquireCount < minAcquireSize)
                {
                    acquireMore = false;
                    continue;
                }

                // State is checked again because the delay may have let cancellation or
                // maintenance start. A Canceled result ends the loop without logging.
                AsyncResult<System.Collections.Generic.IEnumerable<IBackgroundTaskInfo>> acquireTask = ct.IsCancellationRequested
                    || _serviceState.MaintenanceModeState.IsAppLevelMaintenanceEnabled
                    ? AsyncResult<System.Collections.Generic.IEnumerable<IBackgroundTaskInfo>>.Canceled
                    : await _queueStore.AcquireForExecutionAsync(
                            acquireCount, _serviceState.MaintenanceModeState.MaintenanceActiveTenantKeys?.ToArray(), ct)
                        .TryInvokeAsync(ct);

                if (!acquireTask.IsCompletedSuccessfully)
                {
                    if(acquireTask.IsFaulted)
                        _logger.Exception(
                            acquireTask.Exception,
                            $"{GetServiceInfo()} failed while invoking AcquireForExecutionAsync");
                    break;
                }

                // A null or empty result means the store has nothing ready, so the loop stops
                // until the next timed run.
                if (acquireTask.Result == null || !acquireTask.Result.Any())
                    break;

                // Collects tasks that were acquired but skipped because of cancellation, a tenant
                // in maintenance, or a refused enqueue, so they are handed back rather than left
                // held.
                var tasksNotEnqueued = new System.Collections.Generic.List<long>();
                foreach (var backgroundTask in acquireTask.Result)
                {
                    if (!ct.IsCancellationRequested
                        && !_serviceState.MaintenanceModeState.IsInMaintenance(backgroundTask)
                        && _serviceState.WorkingQueue.TryEnqueue(backgroundTask, ct))
                    {
                        if (Interceptor != null) await Interceptor.OnTaskEnqueued(backgroundTask).TryInvokeAsync();
                    }
                    else
                    {
                        tasksNotEnqueued.Add(backgroundTask.Id);
                    }
                }

                // Called after every batch, even when the list is empty; a failure is only logged
                // and the loop continues.
                await _queueStore.ReleaseAcquiredForExecutionAsync(tasksNotEnqueued).TryInvokeAsync().LogErrorIfFailed(
                    _logger,
                    $"{GetServiceInfo()} failed while invoking ReleaseAcquiredForExecutionAsync");
            }
        }

        protected override string GetServiceInfo()
        {
            return this.GetServiceInfoForQueueConfig(_queueConfig);
        }
    }
}
