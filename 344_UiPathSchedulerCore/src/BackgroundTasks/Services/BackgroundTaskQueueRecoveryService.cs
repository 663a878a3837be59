/*
 * Periodically recovers stuck background tasks from the queue store in batches. Each pass first
 * asks the store to recover tasks whose acquisition timed out. It then fetches tasks that ran past
 * their timeout and completes each one through the task runner with a timeout result. Passes
 * repeat, separated by an offset delay, while either step found tasks, and an optional interceptor
 * is told about each recovered task.
 */
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.Core.Services;
using UiPath.Scheduler.Core.BackgroundTasks.Extensions;
using UiPath.Scheduler.Core.BackgroundTasks.Interceptors;

namespace UiPath.Scheduler.Core.BackgroundTasks.Services;

public class BackgroundTaskQueueRecoveryService(IBackgroundTaskQueueConfig queueConfig,
                                                IBackgroundTaskQueueStore queueStore,
                                                IBackgroundTaskRunnerService taskRunner,
                                                IBackgroundTaskServices services)
    : TimedExecutionService(queueConfig.RecoveryInterval) {
    private readonly IBackgroundTaskQueueConfig _queueConfig = queueConfig;
    private readonly IBackgroundTaskQueueStore _queueStore = queueStore;
    private readonly IBackgroundTaskRunnerService _taskRunner = taskRunner;
    private readonly IBackgroundTaskServices _services = services;

    /// <summary>
    /// When null, no notifications are sent; each interceptor call is awaited through
    /// TryInvokeAsync and its outcome is not inspected.
    /// </summary>
    internal IBackgroundTaskRecoveryInterceptor? Interceptor { get; set; }

    protected override async Task OnExecuteCallbackAsync(CancellationToken ct) {
        bool initialRun = true;
        while (!ct.IsCancellationRequested) {
            // The first pass runs at once; later passes wait RecoveryIntervalOffset, and the loop
            // ends if that delay does not complete.
            if (!initialRun && !await Task.Delay(_queueConfig.RecoveryIntervalOffset, ct).TryCompleteAsync(ct)) break;
            var acquired = await RecoverAcquiredAsync(ct);
            if (acquired == null) break;
            var runningTimeout = await RecoverRunningTimeoutAsync(ct);
            // A null from either step means the store call failed or was cancelled. If acquired is
            // true and runningTimeout is false, another batch runs; only when both are false does
            // the cycle end.
            if (runningTimeout == null || (!acquired!.Value && !runningTimeout!.Value)) break;
            initialRun = false;
        }
    }

    /// <summary>
    /// Three-state result: null on a failed or cancelled store call, false when nothing was
    /// recovered, true when the batch held tasks.
    /// </summary>
    private async Task<bool?> RecoverAcquiredAsync(CancellationToken ct) {
        var result = await _queueStore.RecoverFromAcquiredTimeoutAsync(_queueConfig.RecoveryBatchSize, ct).TryInvokeAsync(ct);
        if (!result.IsCompletedSuccessfully) {
            // Only faults are logged, so a cancelled call returns null silently.
            if (result.IsFaulted) _logger.Exception(result.Exception!, GetServiceInfo() + " failed while invoking RecoverFromAcquiredTimeoutAsync");
            return null;
        }
        if (result.Result.IsNullOrEmpty()) {
            return false;
        }
        await result.Result!.ExecForEachAsync(async (backgroundTask) => {
            _logger.Warn("Task recovered from acquired timeout (" + backgroundTask.GetLogInfo() + ")");
            if (Interceptor != null) {
                await Interceptor.OnTaskAcquiredTimeout(backgroundTask).TryInvokeAsync();
            }
        });
        return true;
    }

    private async Task<bool?> RecoverRunningTimeoutAsync(CancellationToken ct) {
        var result = await _queueStore.CheckRecoverableFromRunningTimeoutAsync(_queueConfig.RecoveryBatchSize, ct).TryInvokeAsync(ct);
        if (!result.IsCompletedSuccessfully) {
            if (result.IsFaulted) _logger.Exception(result.Exception!, GetServiceInfo() + " failed while invoking CheckRecoverableFromRunningTimeoutAsync");
            return null;
        }
        if (result.Result.IsNullOrEmpty()) {
            return false;
        }
        await result.Result!.ExecForEachAsync((backgroundTask) => RecoverTaskFromRunningAsync(backgroundTask, ct));
        return true;
    }

    private async Task RecoverTaskFromRunningAsync(IBackgroundTaskInfo backgroundTask, CancellationToken ct = default) {
        // The context's result is preset to a timeout result, passing true as its second argument,
        // before the completion attempt.
        using var ctx = _taskRunner.InitializeExecutionContext(backgroundTask, ct)
                                   .SetResult(BackgroundTaskResult.Timeout(new Exception("Task execution failed with timeout (" + backgroundTask.GetLogInfo() + ")"), true));
        // Logging and the interceptor run only when TrySetCompleteAsync yields true; otherwise the
        // task is left without notice.
        if ((await _taskRunner.TrySetCompleteAsync(ctx)).ResultIs(true)) {
            // Warns only when the timeout leaves the task retryable or continuing.
            if (ctx.Result.IsTaskFailedRetryable() || ctx.Result.IsTaskContinuation()) {
                _logger.Warn("Task recovered from running timeout (" + backgroundTask.GetLogInfo() + ")");
            }
            if (Interceptor != null) {
                await Interceptor.OnTaskRunningTimeout(backgroundTask, ctx).TryInvokeAsync();
            }
        }
    }

    /// <summary>
    /// Used as the prefix of the exception log messages above.
    /// </summary>
    protected override string GetServiceInfo() {
        return this.GetServiceInfoForQueueConfig(_queueConfig);
    }
}
