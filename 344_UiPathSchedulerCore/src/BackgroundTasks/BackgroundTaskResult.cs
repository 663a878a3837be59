using System;

using UiPath.Scheduler.Core.ComponentResolution;
using UiPath.Scheduler.Core.Threading;

namespace UiPath.Scheduler.Core.BackgroundTasks;

/// <summary>
/// Result of the <see cref="IBackgroundTaskHandler"/>. 
/// </summary>
public class BackgroundTaskResult : AsyncResult
{
    /// <summary>
    /// Every exception-based result starts as Faulted. Canceled then overrides Status in its
    /// initializer, which runs after this constructor.
    /// </summary>
    internal BackgroundTaskResult(Exception exception, bool isCanceled = false, bool shouldRetry = false) : base(exception, isCanceled)
    {
        Status = TaskResultStatus.Faulted;
        ShouldRetry = shouldRetry;
    }

    /// <summary>
    /// The parameterless path reaches Success in two steps: Status keeps its enum default, which
    /// IsCompletedSuccessfully compares with Success, and the base gets no exception.
    /// </summary>
    private BackgroundTaskResult() : base(null, false)
    {
    }

    /// <summary>
    /// Continue results count as completed at the base level but not here; use RanToCompletion to
    /// include them.
    /// </summary>
    public override bool IsCompletedSuccessfully => base.IsCompletedSuccessfully && Status == TaskResultStatus.Success;

    /// <summary>
    /// The exception's message; null for a result without an exception.
    /// </summary>
    public string Message => Exception?.Message;

    public bool RanToCompletion => base.IsCompletedSuccessfully && Status is TaskResultStatus.Success or TaskResultStatus.Continue;

    /// <summary>
    /// Status of the background task execution.
    /// </summary>
    public TaskResultStatus Status { get; internal set; }

    public bool InvalidTaskExecutionStatus { get; private set; }

    public bool ShouldRetry { get; internal set; }
    public bool ShouldDisableSchedule { get; private set; }

    public DateTime? ContinuationScheduledTime { get; private set; }

    public bool IsTimeout { get; internal set; }

    /// <summary>
    /// False when the handler has dealt with the failure itself, so the runner does not log it.
    /// </summary>
    public bool LogException { get; private set; } = true;

    /// <summary>
    /// Value of the result in case is a <see cref="TaskResultStatus.Success"/>
    /// </summary>
    public object Value { get; private set; }

    /// <summary>
    /// Any value is stored boxed as object; Ok is the same shape with a null Value.
    /// </summary>
    public static BackgroundTaskResult Success<T>(T value) => new BackgroundTaskResult { Value = value };

    public static BackgroundTaskResult DisableSchedule() => new BackgroundTaskResult { ShouldDisableSchedule = true };
    
    /// <summary>
    /// Background task result that should be marked as "pending" in the persistent storage.
    /// Where the status "Continue" involves delaying the execution of a background task, "Restart" is used
    /// to determine tasks that have timed out (but were not picked by a coordinator), or were released without a final status.
    /// </summary>
    /// <param name="continuationScheduledTime">the date from which the task should be considered schedulable.</param>
    /// <returns></returns>
    public static BackgroundTaskResult Continue(DateTime? continuationScheduledTime = null) => new()
    {
        Status = TaskResultStatus.Continue,
        ContinuationScheduledTime = continuationScheduledTime
    };
    
    /// <summary>
    /// Background task execution result.
    /// This overload should be used when a token is available and can be passed to the <see cref="OperationCanceledException"/>.
    /// 
    /// If a background task produced a <see cref="OperationCanceledException"/>, it is suggested to instead use <see cref="Canceled(System.Exception)"/> from within
    /// the background task handler, or let this overload produce a <see cref="AsyncResult.Canceled{T}"/> result
    /// by simply passing on a token to the constructor.
    /// </summary>
    /// <param name="exception">Exception to be processed.</param>
    /// <param name="isCanceled">Flag for <see cref="AsyncResult.Canceled{T}"/> result.</param>
    /// <param name="shouldRetry">Indicates that the attempt can be retried afterwards.</param>
    /// <param name="value">Additional result value.</param>
    /// <typeparam name="T">The type of the result value.</typeparam>
    /// <returns>Erroneous result.</returns>
    public static BackgroundTaskResult Faulted<T>(Exception exception, bool isCanceled = false, bool shouldRetry = false, T value = default) =>
        new BackgroundTaskResult(exception, isCanceled, shouldRetry) 
        { 
            Value = value
        };
    
    /// <summary>
    /// Background task execution result.
    /// This overload should be used when a token is available and can be passed to the <see cref="OperationCanceledException"/>.
    /// 
    /// If a background task produced a <see cref="OperationCanceledException"/>, it is suggested to instead use <see cref="Canceled(System.Exception)"/> from within
    /// the background task handler, or let this overload produce a <see cref="AsyncResult.Canceled{T}"/> result
    /// by simply passing on a token to the constructor.
    /// </summary>
    /// <param name="exception">Exception to be processed.</param>
    /// <param name="isCanceled">Flag for <see cref="AsyncResult.Canceled{T}"/> result.</param>
    /// <param name="shouldRetry">Indicates that the attempt can be retried afterwards.</param>
    /// <returns>Erroneous result.</returns>
    public static BackgroundTaskResult Faulted(Exception exception, bool isCanceled = false, bool shouldRetry = false, bool isTimeout = false) =>
        new BackgroundTaskResult(exception, isCanceled, shouldRetry) { IsTimeout = isTimeout };

    /// <summary>
    /// Background task execution result.
    /// This overload should be used when a token is available and can be passed to the <see cref="OperationCanceledException"/>.
    /// 
    /// If a background task produced a <see cref="OperationCanceledException"/>, it is suggested to instead use <see cref="Canceled(System.Exception)"/> from within
    /// the background task handler, or let this overload produce a <see cref="AsyncResult.Canceled{T}"/> result
    /// by simply passing on a token to the constructor.
    /// </summary>
    /// <param name="exception">Exception to be processed.</param>
    /// <param name="shouldRetry">Indicates that the attempt can be retried afterwards.</param>
    /// <param name="value">Additional result value.</param>
    /// <typeparam name="T">The type of the result value.</typeparam>
    /// <returns>Timed out result.</returns>
    public static BackgroundTaskResult Timeout<T>(Exception exception, bool shouldRetry = false, T value = default) =>
        new BackgroundTaskResult(exception, false, shouldRetry) 
        { 
            IsTimeout = true,
            Value = value
        };
    
    /// <summary>
    /// Background task execution result.
    /// This overload should be used when a token is available and can be passed to the <see cref="OperationCanceledException"/>.
    /// 
    /// If a background task produced a <see cref="OperationCanceledException"/>, it is suggested to instead use <see cref="Canceled(System.Exception)"/> from within
    /// the background task handler, or let this overload produce a <see cref="AsyncResult.Canceled{T}"/> result
    /// by simply passing on a token to the constructor.
    /// </summary>
    /// <param name="exception">Exception to be processed.</param>
    /// <param name="shouldRetry">Indicates that the attempt can be retried afterwards.</param>
    /// <returns>Timed out result.</returns>
    public static BackgroundTaskResult Timeout(Exception exception, bool shouldRetry = false) =>
        Timeout(exception, shouldRetry, (object)null);

    /// <summary>
    /// Canceled execution result.
    /// </summary>
    /// <param name="exception"></param>
    /// <param name="value">Additional result value.</param>
    /// <typeparam name="T">The type of the result value.</typeparam>
    /// <returns>Canceled result</returns>
    public static BackgroundTaskResult Canceled<T>(Exception exception = null, T value = default) => 
        new BackgroundTaskResult(exception, true, false) 
        { 
            Status = TaskResultStatus.Canceled,
            Value = value
        };

    /// <summary>
    /// Canceled execution result.
    /// </summary>
    /// <param name="exception"></param>
    /// <returns>Canceled result</returns>
    public static BackgroundTaskResult Canceled(Exception exception = null) => 
        Canceled<object>(exception);

    /// <summary>
    /// Every Await result is a Continue. The task stays pending until the awaited item, identified
    /// as text, is resolved elsewhere.
    /// </summary>
    public static BackgroundTaskResult AwaitExternalTask(string? externalReference) => 
        new()
        {
            Status = TaskResultStatus.Continue,
            AwaitedIdentifier = externalReference,
            AwaitedType = TaskItemType.External
        };
    
    public static BackgroundTaskResult AwaitTask(Guid taskId) => 
        new()
        {
            Status = TaskResultStatus.Continue,
            AwaitedIdentifier = taskId.ToString(),
            AwaitedType = TaskItemType.Task
        };
    
    public static BackgroundTaskResult AwaitTaskFlow(Guid taskFlowId) => 
        new()
        {
            Status = TaskResultStatus.Continue,
            AwaitedIdentifier = taskFlowId.ToString(),
            AwaitedType = TaskItemType.TaskFlow
        };
    
    /// <summary>
    /// Internal only; it marks a fault caused by the task's stored state, not by the handler
    /// itself.
    /// </summary>
    internal static BackgroundTaskResult InvalidTaskStatus() =>
        new()
        {
            Status = TaskResultStatus.Faulted,
            InvalidTaskExecutionStatus = true
        };
    
    // result sucessfully indicating that the background task should be deleted (expected behaviour) 
    /// <summary>
    /// A failed run, retried only when asked; logException false keeps the runner from logging it.
    /// </summary>
    public static BackgroundTaskResult Failed(Exception exception, bool shouldRetry = false, bool logException = true) =>
        new BackgroundTaskResult(exception, false, shouldRetry) { LogException = logException };

    /// <summary>
    /// The forms that name the retry and the continuation time otherwise.
    /// </summary>
    public static BackgroundTaskResult Failed(Exception exception, bool retryLater) => Failed(exception, shouldRetry: retryLater);

    public static BackgroundTaskResult Continue(DateTime executeAfter) => Continue((DateTime?)executeAfter);

    public static BackgroundTaskResult Ok { get; } = new();

    /// <summary>
    /// The run did no work and ends as skipped, neither succeeded nor failed, and is not retried.
    /// </summary>
    public static BackgroundTaskResult Ignore() => new() { Status = TaskResultStatus.Skipped };
    /// <summary>
    /// Null for any result that is not produced by an Await factory.
    /// </summary>
    public string AwaitedIdentifier { get; private set; }
    public TaskItemType? AwaitedType { get; private set; }
}
