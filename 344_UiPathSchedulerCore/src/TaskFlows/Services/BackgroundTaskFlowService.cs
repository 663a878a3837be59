/*
 * Public entry point for task flows. StartFlow builds a new flow plan from a builder callback with
 * optional arguments and options. TrySetExternalTaskCompleteAsync records the outcome of an
 * external task and runs the awaited-completion check for it. RequestCancellationAsync passes
 * cancellation on to the awaiter service. The injected services and stores are shared with each
 * TaskFlowBuilder that StartFlow creates.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Serialization;
using UiPath.Scheduler.Core.TaskFlows.Builder;
using UiPath.Scheduler.Core.TaskFlows.Extensions;
using UiPath.Scheduler.Core.TaskFlows.Model;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.Core.TaskFlows.Services
{
    /// <inheritdoc cref="IBackgroundTaskFlowService" />
    public class BackgroundTaskFlowService<TTask, TTaskData, TAwaiter> : IBackgroundTaskFlowService<TTask>
        where TTask : class, IBackgroundTaskInfo, new()
        where TTaskData : class, ITaskDataInfo, new()
        where TAwaiter : class, IAwaiterInfo, new()
    {
        private readonly IBackgroundTaskAwaiterService<TTask> _awaiterService;
        private readonly IBackgroundTaskDataStore<TTask> _taskDataStore;
        private readonly IBackgroundTaskService<TTask> _taskService;
        private readonly IBackgroundTaskServices _services;

        public BackgroundTaskFlowService(IBackgroundTaskAwaiterService<TTask> awaiterService,
            IBackgroundTaskDataStore<TTask> taskDataStore,
            IBackgroundTaskService<TTask> taskService,
            IBackgroundTaskServices services)
        {
            _awaiterService = awaiterService;
            _taskDataStore = taskDataStore;
            _taskService = taskService;
            _services = services;
        }

        /// <inheritdoc cref="IBackgroundTaskFlowService.StartFlow(Action{ITaskFlow},object,TaskFlowOptions)" />
        public ITaskFlowPlan StartFlow(Action<ITaskFlow> taskFlowBuilder,
            object arguments,
            TaskFlowOptions flowOptions = null)
        {
            // A new builder is made for each call, so flows share no build state. BuildNewFlow
            // runs before Complete, and the builder itself is returned as the plan.
            var builder = new TaskFlowBuilder<TTask, TTaskData, TAwaiter>(_awaiterService, _taskDataStore, _taskService, _services);
            builder.BuildNewFlow(taskFlowBuilder, arguments, flowOptions);
            builder.Complete();

            return builder;
        }

        /// <inheritdoc cref="IBackgroundTaskFlowService.StartFlow(Action{ITaskFlow},TaskFlowOptions)" />
        public ITaskFlowPlan StartFlow(Action<ITaskFlow> taskFlowBuilder,
            TaskFlowOptions flowOptions = null)
        {
            // Flows started this way carry null arguments.
            return StartFlow(taskFlowBuilder, null, flowOptions);
        }

        /// <inheritdoc cref="IBackgroundTaskFlowService.TrySetExternalTaskCompleteAsync(string,KeyValue,TaskResultStatus,object,CancellationToken)" />
        public Task<Guid?> TrySetExternalTaskCompleteAsync(string externalReference,
            KeyValue tenantId,
            TaskResultStatus resultStatus,
            object result,
            CancellationToken ct = default)
        {
            // The store update and the follow-up check run inside one transaction from the
            // unit-of-work strategy.
            return _services.UnitOfWorkExecutionStrategy.ExecuteWithTransactionAsync(async _ =>
            {
                // A null, empty or whitespace reference returns null without touching the store.
                if (string.IsNullOrWhiteSpace(externalReference))
                {
                    return null;
                }

                // The result object is serialized before it is passed on. A null task id from the
                // store skips the check and is returned as is.
                var taskId = await _taskDataStore
                    .TrySetExternalTaskCompleteAsync(externalReference, tenantId, resultStatus, result.Serialize(), ct);
                if (taskId.HasValue)
                {
                    // The check receives the external reference as the identifier, flow info with
                    // an empty Guid id for the given tenant, no source task id, and true as the
                    // fifth argument.
                    await _awaiterService.CheckAwaitedCompletionAsync(externalReference,
                        TaskItemType.External,
                        new TaskFlowInfo(Guid.Empty, tenantId),
                        null,
                        true,
                        cancellationToken: ct);
                }

                return taskId;
            }, ct: ct);

        }

        /// <inheritdoc cref="IBackgroundTaskFlowService.RequestCancellationAsync" />
        public Task<bool> RequestCancellationAsync(Guid taskId,
            CancellationToken ct = default)
        {
            // Delegates straight to the awaiter service, with no transaction of its own.
            return _awaiterService.RequestCancellationAsync(taskId, ct);
        }
    }
}
