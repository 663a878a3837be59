/*
 * Runs one queued background task of type T from handler resolution to a stored final status, and
 * also lets callers record a result or defer a task on their own. ExecuteAsync resolves the
 * handler and its arguments, moves the task to running inside a transaction with starting
 * interceptors, runs the handler inside an optional unit of work, and then stores the outcome
 * through TrySetCompleteAsync. Every status write goes through the injected unit-of-work execution
 * strategy and the queue store, and the transaction is completed only when the store reports that
 * the status changed. Interceptors come from the task's service provider and run in OrderNo order
 * at the starting, started, completing and completed points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using UiPath.Scheduler.Core.BackgroundTasks.Extensions;
using UiPath.Scheduler.Core.ComponentResolution;
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.Core.RetryPolicies;
using UiPath.Scheduler.Core.Threading;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.Core.BackgroundTasks.Services
{
    public class BackgroundTaskRunnerService<T> : IBackgroundTaskRunnerService<T>
        where T : class, IBackgroundTaskInfo, new()
    {
        /// <summary>
        /// The logger is static, so it is shared by all instances and every T, and is named after
        /// the namespace.
        /// </summary>
        protected static readonly ILogger _logger = LogManager.GetLogger(typeof(BackgroundTaskRunnerService<>).Namespace);
        /// <summary>
        /// Used when the services provide no retry policy provider, or when that provider returns
        /// null for a context.
        /// </summary>
        private readonly IBackgroundTaskRetryPolicy _defaultRetryPolicy = new DefaultBackgroundTaskRetryPolicy();

        protected readonly IBackgroundTaskQueueStore _queueStore;
        protected readonly IBackgroundTaskServices _services;

        /// <summary>
        /// Starts as null and is set to true once an interceptor has run. RunInterceptorsAsync
        /// skips the lookup only when this is false, so null still means "look for interceptors".
        /// </summary>
        protected bool? _hasInterceptors;

        public BackgroundTaskRunnerService(IBackgroundTaskQueueStore queueStore,
            IBackgroundTaskServices services)
        {
            // The queue configuration is copied from the store once, at construction.
            this.QueueConfig = queueStore.QueueConfig;

            _queueStore = queueStore;
            _services = services;
        }

        public IBackgroundTaskQueueConfig QueueConfig { get; }

        /// <summary>
        /// Uses the factory from the services when there is one and it returns a context; otherwise
        /// builds a plain context over the same task, store and token.
        /// </summary>
        public BackgroundTaskExecutionContext InitializeExecutionContext(IBackgroundTaskInfo backgroundTask, CancellationToken ct = default)
        {
            return _services.ExecutionContextFactory?.Create(backgroundTask, _queueStore, ct)
                   ?? new BackgroundTaskExecutionContext(backgroundTask, _queueStore, ct);
        }

        /// <summary>
        /// A null handler resolution means resolution failed and the faulted result was already
        /// stored by ResolveTaskHandlerAsync, so the context's result is returned as is.
        /// </summary>
        public virtual async Task<BackgroundTaskResult> ExecuteAsync(BackgroundTaskExecutionContext executionContext)
        {
            var (handler, handlerResolution) = await ResolveTaskHandlerAsync(executionContext);

            if (handlerResolution == null)
            {
                return executionContext.Result;
            }

            // Ok stays the result for paths that return without setting it, such as Delete. The
            // finally block copies whatever taskResult holds into the context.
            var taskResult = BackgroundTaskResult.Ok;
            try
            {
                var actionResult = await TrySetRunningAsync(executionContext);
                // TrySetRunningAsync returns null when the store refused the running transition,
                // so the task is left alone and reported as having an invalid status.
                if (actionResult == null)
                {
                    return taskResult = BackgroundTaskResult.InvalidTaskStatus();
                }

                if (actionResult.Action != BackgroundTaskAction.Execute)
                {
                    // On every non-Execute path except Delete, the context properties are written
                    // back to the task info, since a deleted task needs no update.
                    if (actionResult.Action != BackgroundTaskAction.Delete)
                    {
                        executionContext.TaskInfo.Update(executionContext.ContextProperties);
                    }
                    // Cancel is skipped here because SetResultAsync reaches
                    // InternalTrySetCompleteAsync, which calls BeginComplete itself.
                    if (actionResult.Action != BackgroundTaskAction.Cancel)
                    {
                        executionContext.BeginComplete();
                    }

                    switch (actionResult.Action)
                    {
                        case BackgroundTaskAction.Defer:
                            return taskResult = await SetDefferedAsync(executionContext.TaskInfo, actionResult.DeferredScheduledTime, executionContext.CompletionCancellationToken);

                        case BackgroundTaskAction.Cancel:
                            return taskResult = await SetResultAsync(executionContext.TaskInfo, BackgroundTaskResult.Canceled(new Exception(executionContext.TaskInfo.TaskCancelledByInterceptorMessage())), executionContext);

                        case BackgroundTaskAction.Delete:
                            // The log line is written only when the store reports that a row was
                            // deleted.
                            if (await _queueStore.DeleteAsync(executionContext.TaskInfo.Id, executionContext.CompletionCancellationToken))
                            {
                                _logger.Info($"Task was deleted as no longer valid ({executionContext.TaskInfo.GetLogInfo()})");
                            }
                            break;
                    }

                    // Reached after Delete and for any action the switch does not handle; in both
                    // cases nothing else is stored.
                    return BackgroundTaskResult.Ok;
                }

                // The unit of work is null unless the task requires a transaction. It is completed
                // only when the status write succeeds, so on any other path the handler's work is
                // left uncommitted when the scope is disposed.
                using (var uow = BeginExecutionScope(executionContext))
                {
                    try
                    {
                        taskResult = await ExecuteTaskHandlerAsync(executionContext, handler, handlerResolution);

                        // Results that did not run to completion (faults, continuations, cancels)
                        // skip this block and are stored by the call after the using block.
                        if (taskResult.RanToCompletion)
                        {
                            var statusUpdated = await TrySetCompleteAsync(executionContext.SetResult(taskResult));
                            // ResultIs(true) requires the write to succeed and to return true. A
                            // faulted write becomes a retryable fault, and a write that returns
                            // false becomes a continuation; either replacement is then stored
                            // again after the using block.
                            if (statusUpdated.ResultIs(true))
                            {
                                if (uow != null)
                                {
                                    await uow.CompleteAsync();
                                }
                                return taskResult;
                            }
                            if (statusUpdated.IsFaulted)
                            {
                                _logger.Warn(statusUpdated.Exception, $"Task set complete failed and the task will be retried ({executionContext.TaskInfo.GetLogInfo()})");
                                taskResult = BackgroundTaskResult.Faulted(statusUpdated.Exception, statusUpdated.IsCanceled, shouldRetry: true);
                            }
                            else
                            {
                                _logger.Info($"Task set complete was unsuccessful and the task will be scheduled for continuation ({executionContext.TaskInfo.GetLogInfo()})");
                                taskResult = BackgroundTaskResult.Continue();
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // A failure counts as a timeout when the execution token was already
                        // canceled when the exception was caught, and it is always marked for
                        // retry.
                        taskResult = BackgroundTaskResult.Faulted(exc,
                                                                     isTimeout: executionContext.CancellationToken.IsCancellationRequested,
                                                                     shouldRetry: true);
                    }
                }

                // Runs after the unit of work is disposed, so this status write is not part of the
                // handler's transaction.
                await TrySetCompleteAsync(executionContext.SetResult(taskResult));

                return taskResult;
            }
            finally
            {
                executionContext.SetResult(taskResult);
            }
        }

        public async Task<BackgroundTaskResult> SetResultAsync(IBackgroundTaskInfo backgroundTask, BackgroundTaskResult result, BackgroundTaskExecutionContext executionContext = null)
        {
            // The method disposes the context only when it created that context itself; a context
            // passed in by the caller is left open.
            var ownContext = (executionContext == null);

            try
            {
                if (executionContext == null)
                {
                    executionContext = InitializeExecutionContext(backgroundTask);
                }

                // A result already on a passed-in context takes priority over the result argument.
                if (executionContext.Result == null)
                {
                    executionContext.SetResult(result);
                }

                var statusUpdated = await TrySetCompleteAsync(executionContext);

                // When the status could not be stored, Continue is returned so that the caller
                // treats the task as still pending.
                return statusUpdated.ResultIs(true) ? executionContext.Result : BackgroundTaskResult.Continue();
            }
            finally
            {
                if (ownContext)
                {
                    executionContext?.Dispose();
                }
            }
        }

        /// <summary>
        /// Gives an acquired task back to the queue, optionally for a later time. Continue carries
        /// the scheduled time only when the release succeeded; otherwise it carries no time.
        /// </summary>
        public async Task<BackgroundTaskResult> SetDefferedAsync(IBackgroundTaskInfo backgroundTask, DateTime? scheduledTime, CancellationToken ct = default)
        {
            // TryInvokeAsync captures a failure as a result instead of throwing, so a failed
            // release and a release that returns false are both handled by the check below.
            var releasedSuccessfully = await _queueStore.ReleaseAcquiredForExecutionAsync(backgroundTask, scheduledTime, ct)
                                                        .TryInvokeAsync(ct)
                                                        .LogErrorIfFailed(_logger, $"Failed while invoking {nameof(IBackgroundTaskQueueStore.ReleaseAcquiredForExecutionAsync)}");

            if (!releasedSuccessfully.ResultIs(true))
            {
                return BackgroundTaskResult.Continue();
            }

            if (scheduledTime.HasValue)
            {
                _logger.Info($"Task execution was canceled by the hosting service and task was rescheduled based on the execution filter result({backgroundTask.GetLogInfo()})");
            }
            else
            {
                _logger.Info($"Task execution was canceled by the hosting service and task was scheduled for continuation({backgroundTask.GetLogInfo()})");
            }

            return BackgroundTaskResult.Continue(scheduledTime);
        }

        protected virtual async Task<(IBackgroundTaskHandler, IBackgroundTaskHandlerResolution)> ResolveTaskHandlerAsync(BackgroundTaskExecutionContext executionContext)
        {
            var backgroundTask = executionContext.TaskInfo;

            try
            {
                // The handler type stored on the task is resolved through the task's own service
                // provider.
                var resolutionArgs = new ComponentResolutionArgs(backgroundTask.HandlerType, executionContext.TaskServices);
                var handler = _services.HandlerFactory.Create(resolutionArgs);
                if (handler == null)
                {
                    throw new InvalidOperationException($"BackgroundTasksHandlerFactory returned a null handler for {backgroundTask.HandlerType}");
                }

                // Arguments are resolved against the concrete handler type, which may differ from
                // the registered HandlerType.
                ResolveContextArguments(executionContext, handler.GetType(), out var handlerResolution);

                return (handler, handlerResolution);
            }
            catch (Exception exc)
            {
                // Resolution errors are stored as a non-retryable fault, and the (null, null) pair
                // tells ExecuteAsync to stop.
                await TrySetCompleteAsync(executionContext.SetResult(BackgroundTaskResult.Faulted(exc, isTimeout: false, shouldRetry: false)));
                return (null, null);
            }
        }

        protected virtual object ResolveArguments(BackgroundTaskExecutionContext executionContext)
        {
            // Arguments already on the context are reused, so repeated calls, such as a second
            // TrySetCompleteAsync, do no further resolution.
            if (executionContext.Arguments != null)
            {
                return executionContext.Arguments;
            }

            var resolutionArgs = new ComponentResolutionArgs(executionContext.TaskInfo.HandlerType, executionContext.TaskServices);
            // Passing throwNotRegistered: false means an unregistered handler gives null here, and
            // the context's Arguments then stay null.
            var resolvedHandlerType = _services.HandlerFactory.GetHandlerRegisteredType(resolutionArgs,
                                                                                        throwNotRegistered: false);

            if (resolvedHandlerType != null)
            {
                ResolveContextArguments(executionContext, resolvedHandlerType, out var handlerResolution);
            }

            return executionContext.Arguments;
        }

        /// <summary>
        /// Virtual, so derived runners can wrap the handler call; the resolution object decides how
        /// the handler's execute method is invoked.
        /// </summary>
        protected virtual Task<BackgroundTaskResult> ExecuteTaskHandlerAsync(BackgroundTaskExecutionContext executionContext, IBackgroundTaskHandler handler, IBackgroundTaskHandlerResolution handlerResolution)
        {
            return handlerResolution.InvokeExecuteAsync(handler, executionContext);
        }

        protected async Task<BackgroundTaskActionResult> TrySetRunningAsync(BackgroundTaskExecutionContext executionContext)
        {
            var ct = executionContext.CancellationToken;
            var backgroundTask = executionContext.TaskInfo;
            // Each step assigns its name here, and the name is put into the failure log message.
            var methodName = string.Empty;

            var resultInfo = await (_services.UnitOfWorkExecutionStrategy.ExecuteWithTransactionAsync(async uow =>
                {
                    // Starting interceptors run in order until one returns something other than
                    // Execute. The later ones are still enumerated but return at once, so the
                    // first non-Execute answer wins.
                    var interceptorResult = BackgroundTaskActionResult.Execute;

                    methodName = nameof(IBackgroundTaskInterceptor<T>.HandleTaskStartingAsync);
                    await RunInterceptorsAsync(executionContext, async interceptor =>
                    {
                        if (interceptorResult.Action != BackgroundTaskAction.Execute)
                        {
                            return;
                        }

                        interceptorResult = await interceptor.HandleTaskStartingAsync(executionContext);
                    });

                    if (interceptorResult.Action != BackgroundTaskAction.Execute)
                    {
                        // An interceptor's decision is returned without completing the transaction
                        // and without marking the task as running.
                        return interceptorResult;
                    }

                    methodName = nameof(IBackgroundTaskQueueStore.SetRunningAsync);
                    if (!await _queueStore.SetRunningAsync(backgroundTask, ct))
                    {
                        // Null here, rather than an action, tells ExecuteAsync that the store
                        // rejected the running transition.
                        return default;
                    }

                    methodName = nameof(InternalStatusChangedAsync);
                    // Started interceptors and the OnStatusChangedAsync hook run inside the same
                    // transaction as the running update, before it is completed.
                    await InternalStatusChangedAsync(executionContext, false);

                    methodName = nameof(IUnitOfWork.CompleteAsync);
                    await uow.CompleteAsync(ct);

                    return BackgroundTaskActionResult.Execute;
                }, ct: ct))
                .TryInvokeAsync(ct)
                .LogErrorIfFailed(_logger, $"Failed while invoking {methodName} ({backgroundTask.GetLogInfo()})");

            // Any exception inside the transaction, or from completing it, is logged and turned
            // into Release.
            return resultInfo.IsCompletedSuccessfully ? resultInfo.Result : BackgroundTaskActionResult.Release;
        }

        public async Task<AsyncResult<bool>> TrySetCompleteAsync(BackgroundTaskExecutionContext executionContext)
        {
            // Await results are valid only for tasks that belong to a task flow. This check throws
            // directly, before TryInvokeAsync, so the caller gets the exception itself.
            if (executionContext.Result.IsTaskAwaitingResult())
            {
                if (!executionContext.TaskInfo.TaskFlowId.HasValue)
                {
                    throw new InvalidOperationException("Cannot use BackgroundTaskResult.Await... primitives outside a task flow context.");
                }
            }

            var backgroundTask = executionContext.TaskInfo;
            // Arguments are filled in before completion so that interceptors and the store can see
            // them even when the handler was never resolved.
            ResolveArguments(executionContext);

            // Failures are logged and returned as a faulted AsyncResult instead of being thrown,
            // and all of this work uses the completion token.
            return await InternalTrySetCompleteAsync(executionContext)
                                .TryInvokeAsync(executionContext.CompletionCancellationToken)
                                .LogErrorIfFailed(_logger, $"Failed while invoking {nameof(TrySetCompleteAsync)} ({backgroundTask.GetLogInfo()})");
        }

        protected async Task<bool> InternalTrySetCompleteAsync(BackgroundTaskExecutionContext executionContext)
        {
            executionContext.BeginComplete();

            var result = executionContext.Result;
            var statusUpdated = false;

            var backgroundTask = executionContext.TaskInfo;
            // Context properties are copied onto the task before the transaction starts, so every
            // status write below stores them.
            backgroundTask.Update(executionContext.ContextProperties);

            return await _services.UnitOfWorkExecutionStrategy.ExecuteWithTransactionAsync(async uow =>
                {
                    // Completing interceptors run before the status write, inside the same
                    // transaction.
                    await RunInterceptorsAsync(executionContext, interceptor => interceptor.HandleTaskCompletingAsync(executionContext));

                    switch (result.Status)
                    {
                        case TaskResultStatus.Success:
                            statusUpdated = await _queueStore.SetSuccessfulAsync(backgroundTask, executionContext.CompletionCancellationToken);
                            _logger.Debug($"Task execution successfully completed ({backgroundTask.GetLogInfo()})");
                            break;

                        case TaskResultStatus.Continue:
                            // A task that waits for results asynchronously is deleted from the
                            // queue instead of being released.
                            if (result.IsTaskAwaitingResult())
                            {
                                statusUpdated = await _queueStore.DeleteAsync(backgroundTask, executionContext.CompletionCancellationToken);
                                _logger.Debug(result.Exception, $"Task execution completed and awaiting results asynchronously ({backgroundTask.GetLogInfo()})");
                            }
                            else
                            {
                                // Without a continuation time the task is released as due now,
                                // using the current UTC time.
                                statusUpdated = await _queueStore.ReleaseRunningAsync(backgroundTask, result.ContinuationScheduledTime ?? SystemTime.UtcNow, executionContext.CompletionCancellationToken);
                                _logger.Debug(result.Exception, $"Task execution stopped and was scheduled to be continued ({backgroundTask.GetLogInfo()})");
                            }
                            break;

                        case TaskResultStatus.Faulted:
                            // The delay stays zero for faults that are not retried; otherwise the
                            // chosen retry policy computes it from the context.
                            var retryDelay = TimeSpan.Zero;
                            if (result.ShouldRetry)
                            {
                                retryDelay = (_services.RetryPolicyProvider?.GetRetryPolicy(executionContext) ?? _defaultRetryPolicy).GetRetryInterval(new 
                                    RetryPolicyArgs(executionContext));
                            }

                            statusUpdated = await _queueStore.SetFaultedAsync(backgroundTask, result.IsTimeout, result.ShouldRetry, retryDelay, executionContext.CompletionCancellationToken);

                            if (result.ShouldRetry)
                            {
                                _logger.Warn(result.Exception, $"Task execution failed {(result.IsTimeout ? "with timeout " : string.Empty)}and was retried ({backgroundTask.GetLogInfo()})");
                            }
                            else
                            {
                                _logger.Warn(result.Exception, $"Task execution failed {(result.IsTimeout ? "with timeout " : string.Empty)}({backgroundTask.GetLogInfo()})");
                            }
                            break;

                        case TaskResultStatus.Canceled:
                            statusUpdated = await _queueStore.SetCanceledAsync(backgroundTask, executionContext.CompletionCancellationToken);
                            if (result.Exception != null)
                            {
                                _logger.Warn(result.Exception, $"Task execution was canceled ({backgroundTask.GetLogInfo()})");
                            }
                            else
                            {
                                _logger.Info($"Task execution was canceled ({backgroundTask.GetLogInfo()})");
                            }
                            break;
                    }

                    // A status that is not handled, or a store write that returns false, leaves
                    // the transaction uncompleted and skips the completed interceptors.
                    if (statusUpdated)
                    {
                        await InternalStatusChangedAsync(executionContext, true);
                        await uow.CompleteAsync(executionContext.CompletionCancellationToken);
                    }

                    return statusUpdated;
                },
                ct: executionContext.CompletionCancellationToken
            );
        }

        /// <summary>
        /// The flag chooses between started interceptors (false, from TrySetRunningAsync) and
        /// completed interceptors (true, after a stored final status). The virtual hook runs after
        /// either set.
        /// </summary>
        protected async Task InternalStatusChangedAsync(BackgroundTaskExecutionContext executionContext, bool taskCompleted)
        {
            if (!taskCompleted)
            {
                await RunInterceptorsAsync(executionContext, interceptor => interceptor.HandleTaskStartedAsync(executionContext));
            }
            else
            {
                await RunInterceptorsAsync(executionContext, interceptor => interceptor.HandleTaskCompletedAsync(executionContext));
            }

            await OnStatusChangedAsync(executionContext);
        }

        /// <summary>
        /// Runs inside the caller's transaction, before it is completed.
        /// </summary>
        protected virtual Task OnStatusChangedAsync(BackgroundTaskExecutionContext executionContext)
        {
            return Task.CompletedTask;
        }

        private async Task RunInterceptorsAsync(BackgroundTaskExecutionContext executionContext, Func<IBackgroundTaskInterceptor<T>, Task> runInterceptor)
        {
            var serviceProvider = executionContext.TaskServices;
            // Returns early when the context has no service provider, or when _hasInterceptors has
            // been set to false.
            if (serviceProvider == null || !(_hasInterceptors ?? true))
            {
                return;
            }

            if (!(serviceProvider.GetService(typeof(IEnumerable<IBackgroundTaskInterceptor<T>>)) is IEnumerable<IBackgroundTaskInterceptor<T>> interceptors))
            {
                return;
            }

            // Interceptors run one at a time in ascending OrderNo; for example, interceptors with
            // OrderNo 2 and 1 run as 1 and then 2.
            foreach (var interceptor in interceptors.OrderBy(i => i.OrderNo))
            {
                await runInterceptor(interceptor);
                _hasInterceptors ??= true;
            }
        }

        private IUnitOfWork BeginExecutionScope(BackgroundTaskExecutionContext executionContext)
        {
            // The context is marked as executing before any unit of work is created.
            executionContext.BeginExecute();

            // TransactionOption.Required is used, so the handler's work takes part in an ambient
            // transaction when there is one.
            return executionContext.TaskInfo.RequiresTransaction
                        ? _services.UnitOfWorkProvider.Create(TransactionOption.Required)
                        : null;
        }

        private static void ResolveContextArguments(BackgroundTaskExecutionContext executionContext, Type resolvedHandlerType, out IBackgroundTaskHandlerResolution handlerResolution)
        {
            // The resolution is cached by the task's handler type and the resolved concrete type,
            // so reflection over a handler type is not repeated for every task.
            handlerResolution = BackgroundTaskHandlerResolutionCache.GetOrAdd(executionContext.TaskInfo.HandlerType, resolvedHandlerType);

            executionContext.Arguments = handlerResolution.ResolveArguments(executionContext.TaskInfo, resolvedHandlerType);
        }
    }
}
