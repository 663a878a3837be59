/*
 * Hooks task-flow awaiter handling into the completed stage of task execution, while the other
 * stages let the task run and do nothing else. When the queue enables both task data and flows, a
 * flow task whose result says it awaits another item gets a result awaiter registered and checked.
 * A task ending with a final, persisted result has its awaiters advanced through the awaiter
 * service.
 */
using System;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Extensions;
using UiPath.Scheduler.Core.TaskFlows.Extensions;
using UiPath.Scheduler.Core.TaskFlows.Model;

namespace UiPath.Scheduler.Core.TaskFlows.Interceptors
{
    /// <inheritdoc cref="IBackgroundTaskInterceptor{TTask}" />
    public class TaskAwaitersInterceptor<TTask, TAwaiter> : IBackgroundTaskInterceptor<TTask>
        where TTask : class, IBackgroundTaskInfo, new()
        where TAwaiter : class, IAwaiterInfo, new()
    {
        private readonly IBackgroundTaskAwaiterService<TTask> _awaiterService;
        private readonly IBackgroundTaskDataStore<TTask> _taskDataStore;

        public TaskAwaitersInterceptor(IBackgroundTaskAwaiterService<TTask> awaiterService,
            IBackgroundTaskDataStore<TTask> taskDataStore)
        {
            _awaiterService = awaiterService;
            _taskDataStore = taskDataStore;
        }

        /// <inheritdoc cref="IBackgroundTaskInterceptor.OrderNo" />
        public int OrderNo { get; } = int.MaxValue;

        /// <inheritdoc cref="IBackgroundTaskInterceptor.HandleTaskStartingAsync" />
        public Task<BackgroundTaskActionResult> HandleTaskStartingAsync(BackgroundTaskExecutionContext executionContext)
        {
            return Task.FromResult(BackgroundTaskActionResult.Execute);
        }

        /// <inheritdoc cref="IBackgroundTaskInterceptor.HandleTaskStartedAsync" />
        public Task HandleTaskStartedAsync(BackgroundTaskExecutionContext executionContext)
        {
            return Task.CompletedTask;
        }

        /// <inheritdoc cref="IBackgroundTaskInterceptor.HandleTaskCompletingAsync" />
        public Task HandleTaskCompletingAsync(BackgroundTaskExecutionContext executionContext)
        {
            return Task.CompletedTask;
        }

        /// <inheritdoc cref="IBackgroundTaskInterceptor.HandleTaskCompletedAsync" />
        public Task HandleTaskCompletedAsync(BackgroundTaskExecutionContext executionContext)
        {
            // Both features must be on; with either one off, completion passes through with no
            // awaiter work.
            if (!executionContext.QueueConfig.TaskDataEnabled || !executionContext.QueueConfig.TaskFlowsEnabled)
            {
                return Task.CompletedTask;
            }

            // This is checked before the final-status branch, so an awaiting flow task is never
            // treated as finished in the same call. A task outside any flow skips this branch even
            // if its result awaits something.
            if (executionContext.TaskInfo.TaskFlowId.HasValue && executionContext.Result.IsTaskAwaitingResult())
            {
                return SetResultAwaiterAsync(executionContext);
            }

            // Awaiters are advanced only when the status is final and the result was stored;
            // otherwise nothing is done.
            if (executionContext.HasFinalStatus() && executionContext.TaskResultPersisted)
            {
                return _awaiterService.TrySetAwaitersReadyOrFinalAsync(executionContext.TaskInfo.UniqueId,
                    executionContext.ResultStatus.Value,
                    executionContext.TaskInfo.ToTaskFlowInfo(),
                    executionContext.CompletionCancellationToken);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Registers an awaiter that will set this task's result from the awaited item, with this
        /// task as its continuation, and then triggers a completion check for that item.
        /// </summary>
        private async Task SetResultAwaiterAsync(BackgroundTaskExecutionContext executionContext)
        {
            var taskId = executionContext.TaskInfo.UniqueId;
            var awaitedIdentifier = executionContext.Result.AwaitedIdentifier;
            var awaitedType = executionContext.Result.AwaitedType.Value;

            var taskData = await _taskDataStore.GetAsync(taskId, executionContext.CompletionCancellationToken);
            // Nothing is registered when the task data is gone or already carries a final status.
            if (taskData is null || taskData.ResultStatus.IsTaskFinalStatus())
            {
                return;
            }

            var awaiter = new TAwaiter();
            // External items are referenced by their string identifier and get no id. Any other
            // type needs the identifier to be a GUID, and Guid.Parse throws FormatException
            // otherwise. The creation time is copied from the task data, not taken from the clock.
            awaiter.Initialize(
                new AwaiterOptions
                {
                    TenantId = executionContext.TaskInfo.TenantKey,
                    AwaiterType = awaitedType == TaskItemType.External ? AwaiterType.SetTaskResultFromExternalTask : AwaiterType.SetTaskResultFromChildTaskOrFlow,
                    AwaitedId = awaitedType == TaskItemType.External ? null : Guid.Parse(awaitedIdentifier),
                    AwaitedReference = awaitedType == TaskItemType.External ? awaitedIdentifier : null,
                    ContinuationOptions = ContinuationOptions.None,
                    TaskFlowId = executionContext.TaskInfo.TaskFlowId.Value,
                }, taskData.CreationTime);
            
            awaiter.SetContinuationTaskId(taskId);

            var awaiterId = await _awaiterService.CreateAwaiterAsync(awaiter, executionContext.CompletionCancellationToken);
            if (awaiterId == default)
            {
                // race condition task awaited by continuation, safely ignore
                return;
            }
            
            // Passes this task as the source and true as the fifth argument.
            await _awaiterService.CheckAwaitedCompletionAsync(awaitedIdentifier,
                awaitedType,
                executionContext.TaskInfo.ToTaskFlowInfo(),
                taskId,
                true,
                cancellationToken: executionContext.CompletionCancellationToken);
        }
    }
}
