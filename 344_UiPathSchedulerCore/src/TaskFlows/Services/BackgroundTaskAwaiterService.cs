/*
 * Coordinates awaiters in a background-task flow. When an awaited item reaches a result, its
 * awaiters are marked ready or final, and a CompleteTaskAwaiterHandler task is enqueued for each
 * awaiter that has a continuation task or a group; the handler's arguments mirror
 * TryCompleteTaskAwaiterAsync's parameters. That method then either schedules the continuation
 * task or copies the awaited result into it. Public entry points run inside a transaction from the
 * unit-of-work execution strategy, and queue execution is triggered through
 * RunOnUowCompletedAsync. Cancellation and flow initialization reuse the same result-propagation
 * and scheduling steps, with all state kept in the injected stores.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Extensions;
using UiPath.Scheduler.Core.Serialization;
using UiPath.Scheduler.Core.TaskFlows.Extensions;
using UiPath.Scheduler.Core.TaskFlows.Model;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.Core.TaskFlows.Services
{
    /// <summary>
    /// Defines a service for performing task awaiting operations in a task flow
    /// </summary>
    /// <typeparam name="TTask">The custom background task type</typeparam>
    /// <typeparam name="TAwaiter">The custom awaiter type</typeparam>
    public class BackgroundTaskAwaiterService<TTask, TAwaiter> : IBackgroundTaskAwaiterService<TTask>
        where TTask : class, IBackgroundTaskInfo, new()
        where TAwaiter : class, IAwaiterInfo, new()
    {
        /// <summary>
        /// Used both to enqueue handler and continuation tasks and to trigger queue execution once
        /// a unit of work completes.
        /// </summary>
        private readonly IBackgroundTaskService<TTask> _taskService;
        /// <summary>
        /// Holds awaiter rows: status transitions, group awaiters, flow initializers and lookups of
        /// awaited items by identifier.
        /// </summary>
        private readonly IBackgroundTaskAwaiterStore<TAwaiter> _awaiterStore;
        /// <summary>
        /// Reads task rows and writes their results, cancellation flags, start time and rewritten
        /// arguments.
        /// </summary>
        private readonly IBackgroundTaskDataStore<TTask> _taskDataStore;
        /// <summary>
        /// Only used to build a fresh execution context in InitializeFlowAsync when none is
        /// current.
        /// </summary>
        private readonly IBackgroundTaskQueueStore<TTask> _queueStore;
        /// <summary>
        /// Supplies the unit-of-work execution strategy, the optional execution context factory and
        /// the argument delegate factory.
        /// </summary>
        private readonly IBackgroundTaskServices _services;

        public BackgroundTaskAwaiterService(
            IBackgroundTaskService<TTask> taskService, 
            IBackgroundTaskAwaiterStore<TAwaiter> awaiterStore,
            IBackgroundTaskDataStore<TTask> taskDataStore,
            IBackgroundTaskQueueStore<TTask> queueStore,
            IBackgroundTaskServices services)
        {
            _taskService = taskService;
            _awaiterStore = awaiterStore;
            _taskDataStore = taskDataStore;
            _queueStore = queueStore;
            _services = services;
        }

        /// <inheritdoc />
        public Task<Guid> CreateAwaiterAsync(IAwaiterInfo awaiter, CancellationToken ct = default) =>
            _awaiterStore.CreateAsync(awaiter, ct);


        /// <inheritdoc />
        public Task<bool> TrySetAwaitersReadyOrFinalAsync(Guid awaitedId, TaskResultStatus resultStatus, TaskFlowInfo taskFlow, CancellationToken ct = default)
        {
            return _services.UnitOfWorkExecutionStrategy
                .ExecuteWithTransactionAsync(async uow =>
                {
                    // The store returns the awaiters it moved for this awaited id and tenant; only
                    // those with a continuation task or a group have follow-up work for the
                    // completion handler, so the rest are dropped.
                    var awaiters = (await _awaiterStore.TrySetReadyOrFinalAsync(awaitedId, taskFlow.TenantId, resultStatus, ct))
                        .Where(a => a.ContinuationTaskId.HasValue || a.GroupId.HasValue).ToArray();
                    // Returning false here means no handler is enqueued and no execution trigger
                    // is registered.
                    if (awaiters.Length == 0)
                    {
                        return false;
                    }

                    foreach (var awaiter in awaiters)
                    {
                        // One handler task per awaiter; tenant and flow come from the awaiter row,
                        // while the correlation id comes from the flow passed in.
                        await _taskService.EnqueueAsync<Handlers.CompleteTaskAwaiterHandler<TTask, TAwaiter>>(
                            new Handlers.CompleteTaskAwaiterArgs
                            {
                                AwaiterId = awaiter.Id,
                                AwaiterType = awaiter.AwaiterType,
                                GroupId = awaiter.GroupId,
                                Status = awaiter.Status,
                                ContinuationTaskId = awaiter.ContinuationTaskId
                            },
                            new BackgroundTaskOptions
                            {
                                TenantId = awaiter.TenantKey,
                                TaskFlowId = awaiter.TaskFlowId,
                                CorrelationId = taskFlow.CorrelationId
                            },
                            ct);
                    }

                    // Registered once after the loop, so a single trigger covers every handler
                    // enqueued above.
                    await uow.RunOnUowCompletedAsync(_taskService.TriggerExecuteAsync);
                    return true;
                }, true, ct);
        }


        /// <inheritdoc />
        public Task<bool> TryCompleteTaskAwaiterAsync(Guid awaiterId,
            AwaiterType awaiterType,
            AwaiterStatus awaiterStatus,
            Guid? groupId, Guid? continuationTaskId, 
            TaskFlowInfo taskFlow, 
            CancellationToken ct = default)
        {
            return _services.UnitOfWorkExecutionStrategy.ExecuteWithTransactionAsync(async _ =>
            {
                var completed = false;

                // A direct continuation is handled before the group, and both can apply to the
                // same awaiter.
                if (continuationTaskId.HasValue)
                {
                    completed = await TryHandleAwaiterContinuationAsync(awaiterId, awaiterType, awaiterStatus, continuationTaskId.Value, taskFlow, ct);
                }

                if (groupId.HasValue)
                {
                    // A null result means the group awaiter was not moved by this call, so there
                    // is nothing further to continue.
                    var groupAwaiter = await _awaiterStore.TrySetGroupReadyOrFinalAsync(groupId.Value, awaiterType, ct);
                    if (groupAwaiter != null)
                    {
                        if (groupAwaiter.ContinuationTaskId.HasValue)
                        {
                            // The call is placed before "|| completed" so it always runs; the
                            // result is true if either path succeeded, e.g. direct false and group
                            // true gives true.
                            completed = await TryHandleAwaiterContinuationAsync(groupAwaiter.Id, groupAwaiter.AwaiterType, groupAwaiter.Status, groupAwaiter.ContinuationTaskId.Value, taskFlow, ct) || completed;
                        }
                    }
                }

                return completed;
            }, true, ct);
        }


        /// <inheritdoc />
        public Task CheckAwaitedCompletionAsync(string awaitedIdentifier,
            TaskItemType awaitedType,
            TaskFlowInfo taskFlow,
            Guid? sourceTaskId,
            bool scheduled,
            CancellationToken ct = default)
        {
            // A blank identifier returns at once without opening a transaction.
            if (string.IsNullOrWhiteSpace(awaitedIdentifier))
            {
                return Task.CompletedTask;
            }

            return _services.UnitOfWorkExecutionStrategy.ExecuteWithTransactionAsync(async uow =>
            {
                // In scheduled mode the check is deferred to a CheckAwaitedCompletionHandler task
                // instead of reading the store now.
                if (scheduled)
                {
                    await _taskService.EnqueueAsync<Handlers.CheckAwaitedCompletionHandler<TTask, TAwaiter>>(
                        new Handlers.CheckAwaitedCompletionArgs
                        {
                            Identifier = awaitedIdentifier,
                            Type = awaitedType,
                            SourceTaskId = sourceTaskId
                        },
                        new BackgroundTaskOptions
                        {
                            TenantId = taskFlow.TenantId,
                            TaskFlowId = taskFlow.Id,
                            CorrelationId = taskFlow.CorrelationId
                        },
                        ct);

                    await uow.RunOnUowCompletedAsync(_taskService.TriggerExecuteAsync);

                    return true;
                }

                // fetch by identifier because if the awaited task is still not completed when it was first awaited, completion
                // can be missed if the awaited task completes and sets its awaiters ready before the awaiter is registered
                var awaited = await _awaiterStore.CheckAwaitedCompletionAsync(awaitedIdentifier, awaitedType, taskFlow.TenantId, ct);

                // A missing record or a null result status means the awaited item has not finished
                // yet.
                if (awaited?.ResultStatus == null)
                {
                    // Only external items with a known source task are checked for a pending
                    // cancellation of that source.
                    if (awaitedType == TaskItemType.External && sourceTaskId.HasValue)
                    {
                        // check if cancellation is requested for the source task of the external task, to cancel the external task as well,
                        // to prevent resume endpoint failing
                        var sourceTask = await _taskDataStore.GetAsync(sourceTaskId.Value, ct);
                        if (sourceTask.IsCancellationRequested)
                        {
                            return await TryCancelTaskAsync(sourceTask, taskFlow, ct);
                        }
                    }
                    return false;
                }

                // if the task was continued in a new task flow, we need to load the new task flow info from the database
                taskFlow = taskFlow.Id == default && awaited.TaskFlowId.HasValue ? await GetTaskFlowInfoAsync(awaited.TaskFlowId.Value, ct) : taskFlow;
                
                // Uses the stored result status, so awaiters are handled the same way as when
                // completion is reported directly.
                return await TrySetAwaitersReadyOrFinalAsync(awaited.Id, awaited.ResultStatus.Value, taskFlow, ct);
            }, true, ct);
        }


        /// <inheritdoc />
        public async Task<bool> RequestCancellationAsync(Guid taskId, CancellationToken ct = default)
        {
            // Read before the transaction so missing, finished or flow items return false without
            // opening one.
            var taskData = await _taskDataStore.GetAsync(taskId, ct);

            if (taskData == null ||
                taskData.ResultStatus.IsTaskFinalStatus() ||
                taskData.TaskType == TaskItemType.TaskFlow) //can't cancel a task flow at the moment
            {
                return false;
            }

            return await _services.UnitOfWorkExecutionStrategy.ExecuteWithTransactionAsync(
                async uow => 
                {
                    // If the store does not set the flag, nothing is cancelled and false is
                    // returned.
                    if (!await _taskDataStore.SetCancellationRequestedAsync(taskId, ct))
                    {
                        return false;
                    }

                    // A task outside any flow gets a TaskFlowInfo with an empty id and the task's
                    // tenant.
                    var taskFlow = taskData.TaskFlowId != null
                        ? await GetTaskFlowInfoAsync(taskData.TaskFlowId.Value, ct)
                        : new TaskFlowInfo(Guid.Empty, taskData.TenantKey);

                    // The flag stays set even when this returns true without a result change, so
                    // TryScheduleTaskAsync can act on it later.
                    return await TryCancelTaskAsync(taskData, taskFlow, ct);
                }, 
                true, 
                ct);
        }


        /// <inheritdoc />
        public Task InitializeFlowAsync(
            ITaskDataInfo taskFlow, 
            TaskFlowOptions flowOptions,
            IList<ITaskContinuationInfo> initializers = null,
            CancellationToken ct = default)
        {
            return _services.UnitOfWorkExecutionStrategy.ExecuteWithTransactionAsync(async uow =>
            {
                // A set start time ends the work, so repeated calls leave an initialized flow
                // untouched.
                if (taskFlow.StartTime != null) //if start time is set, it means the flow was initialized
                {
                    return;
                }

                // A null result from the store ends initialization without scheduling anything;
                // otherwise the returned data replaces the parameter for the rest of the method.
                taskFlow = await _taskDataStore.TrySetStartedAsync(taskFlow.Id, ct);
                if (taskFlow == null)
                {
                    return;
                }

                // Callers may pass initializers; otherwise the pending ones stored for this flow
                // are loaded.
                initializers ??= await _awaiterStore.GetPendingFlowInitializersAsync(taskFlow.Id);

                // TryScheduleTaskAsync reads BackgroundTaskExecutionContext.Current.TaskServices
                // for argument delegates, so a context is created when none is current and
                // disposed when this lambda ends; an existing context yields null, which using
                // accepts.
                using var _ = BackgroundTaskExecutionContext.Current == null
                    ? _services.ExecutionContextFactory?.Create(default, _queueStore, ct) ?? new BackgroundTaskExecutionContext(default, _queueStore, ct)
                    : null;

                // Correlation id comes from the flow options when given.
                var taskFlowInfo = new TaskFlowInfo(taskFlow, flowOptions?.CorrelationId);

                // Only the first successfully scheduled initializer registers the execution
                // trigger. E.g. with three initializers where the first fails and the other two
                // schedule, only the second registers it.
                var triggerExecuteOnUowComplete = true;

                foreach (var initializer in initializers)
                {
                    // The awaiter is marked completed before its task is scheduled; the status
                    // check skips initializers the store did not move to Completed.
                    var setCompletedAwaiter = await _awaiterStore.TrySetAwaiterStatusAsync(initializer.AwaiterId, AwaiterStatus.Completed, ct);

                    if (setCompletedAwaiter is { Status: AwaiterStatus.Completed })
                    {
                        var taskScheduled = await TryScheduleTaskAsync(initializer, taskFlowInfo, uow, triggerExecuteOnUowComplete, ct);
                        if (taskScheduled)
                        {
                            triggerExecuteOnUowComplete = false;
                        }
                    }
                }
            }, true);
        }

        private async Task<bool> TryCancelTaskAsync(ITaskDataInfo taskData, TaskFlowInfo taskFlow, CancellationToken ct = default)
        {
            // A plain task is cancelled at once only when its single triggering awaiter is
            // SetTaskResultFromExternalTask; otherwise true is returned and the cancellation flag
            // is handled when the task is scheduled.
            if (taskData.TaskType == TaskItemType.Task)
            {
                var triggeringTasks = await _awaiterStore.GetTriggeringTasksAsync(taskData.Id, taskData.TenantKey, ct);

                if (triggeringTasks.Count == 1 && triggeringTasks[0].AwaiterType == AwaiterType.SetTaskResultFromExternalTask)
                {
                    return await _services.UnitOfWorkExecutionStrategy.ExecuteWithTransactionAsync(
                        async uow =>
                        {
                            // The awaiter is moved to Canceled first, and only then is the task
                            // result set, which also propagates to its own awaiters.
                            var cancelled = (await _awaiterStore.TrySetAwaiterStatusAsync(triggeringTasks[0].AwaiterId, AwaiterStatus.Canceled, ct))?.Status == AwaiterStatus.Canceled;

                            if (cancelled)
                            {
                                cancelled = await TryUpdateTaskResultAsync(taskData.Id, taskFlow, TaskResultStatus.Canceled, null, ct);
                            }

                            return cancelled;
                        }, 
                        true, 
                        ct);
                }

                return true;
            }
            else if (taskData.TaskType == TaskItemType.External)
            {
                // External items get their Canceled result directly, which propagates to awaiters.
                return await TryUpdateTaskResultAsync(taskData.Id, taskFlow, TaskResultStatus.Canceled, null, ct);
            }

            // Other item types, such as task flows, are not cancelled here.
            return false;
        }

        /// <summary>
        /// Returns the propagation result, so it can be false when the result was stored but no
        /// awaiter with a continuation or group was moved.
        /// </summary>
        private async Task<bool> TryUpdateTaskResultAsync(Guid taskId, TaskFlowInfo taskFlow, TaskResultStatus resultStatus, string resultValue = null, CancellationToken ct = default)
        {
            var updated = await _taskDataStore.UpdateResultAsync(taskId, resultStatus, resultValue, ct);

            if (updated)
            {
                updated = await TrySetAwaitersReadyOrFinalAsync(taskId, resultStatus, taskFlow, ct);
            }

            return updated;
        }


        private Task<bool> TryHandleAwaiterContinuationAsync(
            Guid awaiterId,
            AwaiterType awaiterType,
            AwaiterStatus awaiterStatus,
            Guid continuationTaskId,
            TaskFlowInfo taskFlow,
            CancellationToken ct = default)
        {
            // Only Ready or Canceled awaiters have continuation work; any other status returns
            // false without a transaction.
            if (awaiterStatus is not (AwaiterStatus.Ready or AwaiterStatus.Canceled))
            {
                return Task.FromResult(false);
            }

            return _services.UnitOfWorkExecutionStrategy.ExecuteWithTransactionAsync(async uow =>
            {
                //if the awaiter status is canceled, update the continuation task result status without setting the awaiter status to Completed

                if (awaiterStatus == AwaiterStatus.Canceled)
                {
                    // A canceled task awaiter marks its continuation as Skipped, which then
                    // propagates further; other canceled awaiter types do nothing.
                    if (awaiterType.IsTaskAwaiter())
                    {
                        return await TryUpdateTaskResultAsync(continuationTaskId, taskFlow, TaskResultStatus.Skipped, ct: ct);
                    }

                    return false;
                }

                // Moves the awaiter from Ready to Completed; a null result ends handling with
                // false.
                var setCompletedAwaiter = await _awaiterStore.SetReadyAwaiterAsCompletedAsync(awaiterId, ct);
                if (setCompletedAwaiter == null)
                {
                    return false;
                }

                // The type passed in must match the stored awaiter, and the continuation task type
                // must suit it; both mismatches throw.
                if (awaiterType != setCompletedAwaiter.AwaiterType)
                {
                    throw new NotSupportedException($"Task awaiter type {awaiterType} should be equal to continuation awaiter type {setCompletedAwaiter.AwaiterType}");
                }

                if (!awaiterType.IsValidContinuationType(setCompletedAwaiter.TaskType))
                {
                    throw new NotSupportedException($"Task awaiter type {awaiterType} is not compatible with continuation task type {setCompletedAwaiter.TaskType}");
                }
                
                // Task awaiters schedule the continuation task itself.
                if (setCompletedAwaiter.AwaiterType.IsTaskAwaiter())
                {
                    return await TryScheduleTaskAsync(setCompletedAwaiter, taskFlow, uow, ct: ct);
                }

                // Result awaiters copy the awaited status and result into the continuation task;
                // without a stored status nothing changes and false is returned.
                if (setCompletedAwaiter.AwaiterType.IsResultAwaiter())
                {
                    if (setCompletedAwaiter.AwaitedResultStatus != null)
                    {
                        return await TryUpdateTaskResultAsync(continuationTaskId, taskFlow, setCompletedAwaiter.AwaitedResultStatus.Value, setCompletedAwaiter.AwaitedResult, ct);
                    }
                }

                return false;
            }, true, ct);
        }

        private async Task<bool> TryScheduleTaskAsync(ITaskDefinition task, TaskFlowInfo taskFlow, IUnitOfWork uow, bool triggerExecuteOnUowComplete = true, CancellationToken ct = default)
        {
            // Tasks with no id and external items are never enqueued here.
            if (task.Id == default || task.TaskType == TaskItemType.External)
            {
                return false;
            }

            // A plain task with a pending cancellation request gets a Canceled result instead of
            // being enqueued.
            if (task.IsCancellationRequested && task.TaskType == TaskItemType.Task)
            {
                return await TryUpdateTaskResultAsync(task.Id, taskFlow, TaskResultStatus.Canceled, ct: ct);
            }

            // Stays as the stored arguments unless an argument delegate returns new ones.
            var arguments = task.Arguments;

            // Runs only when the task names a non-blank argument delegate type.
            if (task is ITaskArgumentDelegateInfo { TaskArgumentDelegateType: { } argumentDelegateType } argumentDelegateInfo && !string.IsNullOrWhiteSpace(argumentDelegateType))
            {
                // The delegate is resolved from the current execution context's services, which
                // InitializeFlowAsync makes sure exists.
                var taskArgDelegate = _services.TaskArgumentDelegateFactory.Create(new ComponentResolution.ComponentResolutionArgs(argumentDelegateType, BackgroundTaskExecutionContext.Current.TaskServices));
                
                var taskArgDelegateType = taskArgDelegate.GetType();
                
                // Parameter resolution is cached per delegate type name.
                var argumentDelegateResolution = ComponentResolution.TaskArgumentDelegateResolutionCache.GetOrAdd(argumentDelegateType, taskArgDelegateType);
                var parameters = argumentDelegateResolution.ResolveParameters(argumentDelegateInfo, taskArgDelegateType);

                // we don't know whether the task flow is in Resuming state, so we load the info to make sure
                if (!taskFlow.CompletelyLoaded)
                {
                    taskFlow = await GetTaskFlowInfoAsync(taskFlow.Id, ct);
                }

                // Gives the delegate the task, the fully loaded flow and the awaiter store.
                var taskScheduleContext = new TaskScheduleContext(task, taskFlow, _awaiterStore);

                var result = await argumentDelegateResolution.InvokeGetArgumentsAsync(taskArgDelegate, parameters, taskScheduleContext);

                // A delegate may cancel a plain task, which records a Canceled result instead of
                // scheduling it; cancelling a flow this way throws.
                if (result.Action == BackgroundTaskAction.Cancel)
                {
                    if (task.TaskType == TaskItemType.TaskFlow)
                    {
                        throw new NotSupportedException("Cancelling task flows from argument delegates is currently not supported");
                    }

                    return await TryUpdateTaskResultAsync(task.Id, taskFlow, TaskResultStatus.Canceled, ct: ct);
                }

                // Returned arguments are serialized and persisted, replacing the stored ones; null
                // keeps the original arguments.
                if (result.Arguments != null)
                {
                    arguments = SerializationHelper.Serialize(result.Arguments);

                    await _taskDataStore.UpdateArgumentsAsync(task.Id, arguments, ct);
                }
            }

            // A nested flow is not run directly; an InitializeFlowHandler task is enqueued for it,
            // preferring the nested flow's own correlation id.
            if (task.TaskType == TaskItemType.TaskFlow)
            {
                var flowOptions = SerializationHelper.Deserialize<TaskFlowOptions>(task.Options);
                await _taskService.EnqueueAsync<Handlers.InitializeFlowHandler<TTask, TAwaiter>>(
                    new Handlers.InitializeFlowArgs { TaskFlowId = task.Id },
                    new BackgroundTaskOptions
                    {
                        TenantId = task.TenantKey,
                        TaskFlowId = task.TaskFlowId,
                        CorrelationId = flowOptions?.CorrelationId ?? taskFlow.CorrelationId
                    },
                    ct);

                if (triggerExecuteOnUowComplete)
                {
                    await uow.RunOnUowCompletedAsync(_taskService.TriggerExecuteAsync);
                }

                return true;
            }

            var taskOptions = SerializationHelper.Deserialize<TaskOptions>(task.Options);
            
            // schedule the task
            await _taskService.EnqueueAsync(task.Name, arguments ?? task.Arguments, taskOptions.ToBackgroundTaskOptions()
                .WithOptions(options =>
                {
                    // The task id is used as the queue unique id.
                    options.UniqueId = task.Id;
                    options.TenantId = task.TenantKey;
                    options.TaskFlowId = task.TaskFlowId;
                    options.CorrelationId = taskFlow.CorrelationId;
                    // StartAfter delays the start relative to now, e.g. five minutes gives UtcNow
                    // plus five minutes; null schedules it with no delay.
                    options.ScheduledTime = taskOptions?.StartAfter != null ? SystemTime.UtcNow.Add(taskOptions.StartAfter.Value) : null;
                }), 
                ct: ct);

            // schedule the cancelation task, if needed
            if (taskOptions?.CancelAfter != null)
            {
                // The cancellation request is its own handler task, due CancelAfter after now;
                // e.g. StartAfter ten minutes with CancelAfter five minutes makes the request due
                // five minutes before the task's scheduled start.
                await _taskService.EnqueueAsync<Handlers.RequestTaskCancellationHandler<TTask, TAwaiter>>(
                    new Handlers.RequestTaskCancellationArgs { Id = task.Id },
                    new BackgroundTaskOptions
                    {
                        TenantId = task.TenantKey,
                        TaskFlowId = task.TaskFlowId,
                        CorrelationId = taskFlow.CorrelationId,
                        ScheduledTime = SystemTime.UtcNow.Add(taskOptions.CancelAfter.Value)
                    },
                    ct);
            }

            // Skipped when a caller such as InitializeFlowAsync has already registered the trigger
            // in this unit of work.
            if (triggerExecuteOnUowComplete)
            {
                await uow.RunOnUowCompletedAsync(_taskService.TriggerExecuteAsync);
            }

            return true;
        }

        /// <summary>
        /// Returns null when the flow row is missing; the correlation id is read from the flow's
        /// serialized options.
        /// </summary>
        private async Task<TaskFlowInfo> GetTaskFlowInfoAsync(Guid taskFlowId, CancellationToken ct = default)
        {
            var taskFlowData = await _taskDataStore.GetAsync(taskFlowId, ct);
            if (taskFlowData == null)
            {
                return null;
            }
            var flowOptions = SerializationHelper.Deserialize<TaskFlowOptions>(taskFlowData.Options);
            return new TaskFlowInfo(taskFlowData, flowOptions?.CorrelationId);
        }
    }
}
