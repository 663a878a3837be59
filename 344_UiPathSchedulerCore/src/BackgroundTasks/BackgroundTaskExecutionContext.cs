using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Serialization;

namespace UiPath.Scheduler.Core.BackgroundTasks;

/// <summary>
/// State of one run of a task: its arguments, context properties, result and cancellation. While
/// it is alive it is the <see cref="Current"/> context of the async flow that created it.
/// </summary>
public class BackgroundTaskExecutionContext : IDisposable
{
    private static readonly AsyncLocal<BackgroundTaskExecutionContext> _current = new();

    private readonly BackgroundTaskExecutionContext _outer;
    private readonly CancellationToken _hostingServiceCancellationToken;
    private CancellationTokenSource _executionCts;
    private CancellationTokenSource _completionCts;
    private ContextProperties _contextProperties;
    private bool _disposed;

    public BackgroundTaskExecutionContext(IBackgroundTaskInfo taskInfo, IBackgroundTaskQueueStore queueStore, CancellationToken hostingServiceCancellationToken = default)
    {
        TaskInfo = taskInfo;
        QueueStore = queueStore;
        _hostingServiceCancellationToken = hostingServiceCancellationToken;
        _executionCts = CancellationTokenSource.CreateLinkedTokenSource(hostingServiceCancellationToken);

        _outer = _current.Value;
        _current.Value = this;
    }

    public static BackgroundTaskExecutionContext Current => _current.Value;

    public IBackgroundTaskInfo TaskInfo { get; }

    public IBackgroundTaskQueueStore QueueStore { get; }

    public IBackgroundTaskQueueConfig QueueConfig => QueueStore?.QueueConfig;

    /// <summary>
    /// Services of the task's own scope; none unless a derived context provides them.
    /// </summary>
    public virtual IServiceProvider TaskServices => null;

    public object Arguments { get; set; }

    /// <summary>
    /// Cancelled when the host stops or the task runs out of time.
    /// </summary>
    public CancellationToken CancellationToken => _executionCts.Token;

    /// <summary>
    /// The token for recording the outcome: before <see cref="BeginComplete"/> it is the execution
    /// token, after it a token that only the completion timeout cancels.
    /// </summary>
    public CancellationToken CompletionCancellationToken => _completionCts?.Token ?? CancellationToken;

    public BackgroundTaskResult Result { get; private set; }

    /// <summary>
    /// The value that the handler's result carries; null when it carries none.
    /// </summary>
    public object ResultData => Result?.Value;

    /// <summary>
    /// The task's correlation id; Guid.Empty for a task without one.
    /// </summary>
    public Guid CorrelationId => TaskInfo?.CorrelationId ?? Guid.Empty;

    /// <summary>
    /// The task's ids, as interceptors of the earlier form read them.
    /// </summary>
    public BackgroundTaskIds Min => TaskInfo == null ? null : new BackgroundTaskIds(TaskInfo.Id, TaskInfo.CorrelationId);

    private BackgroundTaskRunInfo _task;

    /// <summary>
    /// This run of the task with its outcome, as interceptors of the earlier form read it; built
    /// from the task and the result unless set.
    /// </summary>
    public BackgroundTaskRunInfo Task
    {
        get => _task ??= TaskInfo == null ? null : new BackgroundTaskRunInfo(TaskInfo, Result);
        set => _task = value;
    }

    public TaskResultStatus? ResultStatus => Result?.Status;

    public bool TaskResultPersisted { get; set; }

    /// <summary>
    /// The task's stored context properties, read once; changes are written back to the task when
    /// it completes.
    /// </summary>
    public ContextProperties ContextProperties =>
        _contextProperties ??= SerializationHelper.Deserialize<ContextProperties>(TaskInfo?.ContextProperties) ?? new ContextProperties();

    public BackgroundTaskExecutionContext SetResult(BackgroundTaskResult result)
    {
        Result = result;
        return this;
    }

    /// <summary>
    /// Starts the run's time limit: the task's own timeout, else the queue's completion timeout,
    /// else its running timeout.
    /// </summary>
    public void BeginExecute()
    {
        var timeout = TaskInfo?.TimeoutSeconds is int seconds
            ? TimeSpan.FromSeconds(seconds)
            : QueueConfig?.TaskCompletionTimeout ?? QueueConfig?.RunningTimeout;
        if (timeout > TimeSpan.Zero)
        {
            _executionCts.CancelAfter(timeout.Value);
        }

        // A host that stops still leaves the task the shutdown grace period before it is cancelled.
        if (QueueConfig?.TaskCompletionTimeoutWhenHostShutdown is TimeSpan grace && _hostingServiceCancellationToken.CanBeCanceled)
        {
            var executionCts = new CancellationTokenSource();
            if (timeout > TimeSpan.Zero)
            {
                executionCts.CancelAfter(timeout.Value);
            }
            _hostingServiceCancellationToken.Register(() => executionCts.CancelAfter(grace));
            _executionCts.Dispose();
            _executionCts = executionCts;
        }
    }

    /// <summary>
    /// From here on the outcome is recorded with a token that the host's stop does not cancel.
    /// </summary>
    public void BeginComplete()
    {
        if (_completionCts != null)
        {
            return;
        }

        _completionCts = new CancellationTokenSource();
        if (QueueConfig?.RunningReleaseLeaseTimeout > TimeSpan.Zero)
        {
            _completionCts.CancelAfter(QueueConfig.RunningReleaseLeaseTimeout);
        }
    }

    /// <summary>
    /// Extends the lease of a long running task in the store; false when the store refused it.
    /// </summary>
    public Task<bool> TryExtendLeaseTimeAsync(TimeSpan extensionTime, CancellationToken ct = default) =>
        QueueStore.ExtendLeaseTimeAsync(TaskInfo, extensionTime, ct);

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposing || _disposed)
        {
            return;
        }

        _disposed = true;
        _executionCts.Dispose();
        _completionCts?.Dispose();

        if (_current.Value == this)
        {
            _current.Value = _outer;
        }
    }
}
