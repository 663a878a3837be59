using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks.Extensions;
using UiPath.Scheduler.Core.Extensions;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    /// <summary>
    /// On each timer tick, repeatedly recovers batches of jobs stuck in acquired or running past
    /// their timeouts until a pass finds none or a store call fails.
    /// </summary>
    public class BackgroundTasksQueueRecoveryService : TimedExecutionService
    {
        private readonly IBackgroundTasksQueueConfig _queueConfig;
        private readonly IBackgroundTasksQueueStore _queueStore;

        public BackgroundTasksQueueRecoveryService(
            IBackgroundTasksQueueConfig queueConfig,
            IBackgroundTasksQueueStore queueStore)
            : base(queueConfig.RecoveryInterval)
        {
            _queueConfig = queueConfig;
            _queueStore = queueStore;
        }


        internal IBackgroundTasksRecoveryInterceptor Interceptor { get; set; }


        protected override async Task OnExecuteCallbackAsync(CancellationToken ct)
        {
           /*
            * Note: Offset the stampede any service start effect by the configured interval  so that 
            * the first checks happens faster than if the interval would be used.
            * Eg: 
            *  If heartbeat is 7 sec, it will approximately take 21 sec until any badly timed out runnig task will
            *  get recovered (heartbeat + interval).
            *  Assuming each worker will start with an offset of the interval till working queue is full, we can expect
            *  that a similar amount of workers will hit the store within the 21 sec and timeout theshold (heartbeat).
            *  When the last active worker will pick the timeout condition, the rest won't since they are associated with 
            *  the earlier timed out checked tasks.
            *  Setting the first execution time dynamically based on the service id (service start timestamp) can have less 
            *  favorite collisions, but similar collisions would need to continue on all other executions; therefore the 
            *  service identification (id and start) won't do in the long run.
            */ 
            var initialRun = true;
            while (!ct.IsCancellationRequested)
           {
               // After the first pass, waits RecoveryIntervalOffset between batches; cancellation
               // during the wait ends the tick.
               if (!initialRun
                   && !await Task.Delay(_queueConfig.RecoveryIntervalOffset, ct).TryCompleteAsync(ct))
               {
                   //exit loop
                   break;
               }
                var keepRunning = false;
                var recoverAcquired = await _queueStore
                    .CheckRecoverFromAcquiredTimeoutAsync(_queueConfig.RecoveryBatchSize, ct)
                    .TryInvokeAsync(ct);
                if (!recoverAcquired.IsCompletedSuccessfully)
                {
                    if (recoverAcquired.IsFaulted)
                    {
                        _logger.Exception(recoverAcquired.Exception, $"{GetServiceInfo()} failed while invoking CheckRecoverFromAcquiredTimeoutAsync");
                    }
                    // A failed or cancelled check ends this tick; the timer tries again on the
                    // next interval.
                    break;
                }
                if (!recoverAcquired.Result.IsNullOrEmpty())
                {
                    // A non-empty batch may mean more stuck jobs remain, so another pass follows.
                    keepRunning = true;
                    await recoverAcquired.Result.ExecForEachAsync(async (backgroundTask) =>
                    {
                        _logger.Warn($"Task recovered from acquired with timeout ({backgroundTask.GetLogInfo()})");

                        if (Interceptor != null)
                        {
                            await Interceptor.OnTaskAcquiredTimeout(backgroundTask).TryInvokeAsync();
                        }
                    });
                }

                var recoverRunning = await _queueStore
                    .CheckRecoverFromRunningTimeoutAsync(_queueConfig.RecoveryBatchSize, ct)
                    .TryInvokeAsync(ct);
                if (!recoverRunning.IsCompletedSuccessfully)
                {
                    if (recoverRunning.IsFaulted)
                    {
                        _logger.Exception(recoverRunning.Exception, $"{GetServiceInfo()} failed while invoking CheckRecoverFromRunningTimeoutAsync");
                    }
                    break;
                }

                // Timed-out running jobs come back split into those requeued for retry and those
                // left failed.
                if (!recoverRunning.Result.retried.IsNullOrEmpty())
                {
                    keepRunning = true;
                    await recoverRunning.Result.retried.ExecForEachAsync(async (backgroundTask) =>
                    {
                        _logger.Warn($"Task execution failed with timeout and was retried ({backgroundTask.GetLogInfo()})");

                        if (Interceptor != null)
                        {
                            await Interceptor.OnTaskRunningTimeoutRetried(backgroundTask).TryInvokeAsync();
                        }
                    });
                }
                if (!recoverRunning.Result.failed.IsNullOrEmpty())
                {
                    keepRunning = true;
                    await recoverRunning.Result.failed.ExecForEachAsync(async (backgroundTask) =>
                    {
                        _logger.Warn($"Task execution failed with timeout ({backgroundTask.GetLogInfo()})");

                        if (Interceptor != null)
                        {
                            await Interceptor.OnTaskRunningTimeout(backgroundTask).TryInvokeAsync();
                        }
                    });
                }

                // A pass that recovered nothing ends the loop until the next tick.
                if (!keepRunning)
                {
                    break;
                }

                initialRun = false;
            }
        }

        protected override string GetServiceInfo()
        {
            return this.GetServiceInfoForQueueConfig(_queueConfig);
        }
    }
}
