/*
 * Builds nested task flow definitions in memory and writes them all in one transaction.
 * BuildNewFlow runs each builder delegate, which may build child flows, and appends a flow only
 * after its delegate returns. Children therefore precede their parents in
 * DependencyOrderedFlowsList. ScheduleAsync persists the flows in that order so that parent
 * awaiters can read child ids. It then stores each flow's root flow id and initializes the main
 * flow's awaiter. PersistedFlows links flow ids to their task data across these steps.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.Core.TaskFlows.Builder
{
    internal class TaskFlowBuilder<TTask, TTaskData, TAwaiter> : ITaskFlowPlan
        where TTask : class, IBackgroundTaskInfo, new()
        where TTaskData : class, ITaskDataInfo, new()
        where TAwaiter : class, IAwaiterInfo, new()
    {
        private readonly IBackgroundTaskAwaiterService<TTask> _awaiterService;
        private readonly IBackgroundTaskDataStore<TTask> _taskDataStore;
        private readonly IBackgroundTaskService<TTask> _taskService;

        /// <summary>
        /// This holds the flows whose builder delegate is still running, with the innermost one on
        /// top.
        /// </summary>
        public Stack<TaskFlowDefinition<TTask, TTaskData, TAwaiter>> FlowsStack { get; } = new Stack<TaskFlowDefinition<TTask, TTaskData, TAwaiter>>();

        public List<TaskFlowDefinition<TTask, TTaskData, TAwaiter>> DependencyOrderedFlowsList { get; } = new List<TaskFlowDefinition<TTask, TTaskData, TAwaiter>>();

        /// <summary>
        /// Filled by PersistFlowAsync and read later in ScheduleAsync, keyed by store-issued flow
        /// id.
        /// </summary>
        public Dictionary<Guid, ITaskDataInfo> PersistedFlows { get; } = new Dictionary<Guid, ITaskDataInfo>();

        public TaskFlowBuilder(IBackgroundTaskAwaiterService<TTask> awaiterService, IBackgroundTaskDataStore<TTask> taskDataStore, IBackgroundTaskService<TTask> taskService, IBackgroundTaskServices services)
        {
            _awaiterService = awaiterService;
            _taskDataStore = taskDataStore;
            _taskService = taskService;

            Services = services;
        }

        public IBackgroundTaskQueueConfig QueueConfig => _taskService.QueueConfig;

        public IBackgroundTaskServices Services { get; }

        public TaskFlowDefinition<TTask, TTaskData, TAwaiter> MainFlow { get; private set; }

        public Task<Guid> ScheduleAsync(CancellationToken ct = default)
        {
            return Services.UnitOfWorkExecutionStrategy.ExecuteWithTransactionAsync(async (uow) =>
            {
                // When there is nothing to schedule, the result is Guid.Empty and nothing is
                // written.
                if (MainFlow == null || MainFlow.IsEmpty) return default;
                // A main flow that is already persisted is returned without writing again.
                if (MainFlow.Id != default) return MainFlow.Id;

                // first persist all task flows and their tasks
                foreach (var flow in DependencyOrderedFlowsList)
                {
                    // Children are stored first, so a parent's awaiters that reference a child
                    // flow find its Id already set.
                    await PersistFlowAsync(flow, ct);
                }


                // store the root parent flow id for each task flow. this is used for awaiting whole flows
                foreach (var flow in DependencyOrderedFlowsList)
                {
                    // find the parent flow
                    var parentFlow = flow.GetParentFlow(false);

                    // The main flow has no parent, so it takes its own id. A flow nested under it
                    // gets the main flow's id.
                    var taskFlowId = parentFlow?.Id ?? flow.Id;

                    // update the task flow id
                    if (await _taskDataStore.UpdateTaskFlowIdAsync(flow.Id, taskFlowId, ct))
                    {
                        // The cached task data is updated only when the store reports a change,
                        // keeping both in step.
                        PersistedFlows[flow.Id].SetTaskFlowId(taskFlowId);
                    }
                }

                // Create awaiter for the main flow
                var taskData = PersistedFlows[MainFlow.Id];
                // Only the main flow gets a flow awaiter. Nested flows are reached through
                // awaiters inside their parent.
                await _awaiterService.InitializeFlowAsync(taskData, MainFlow.FlowOptions, MainFlow.GetFlowInitializerList(), ct);

                return MainFlow.Id;
            }, true, ct);
        }

        internal async Task<Guid> PersistFlowAsync(TaskFlowDefinition<TTask, TTaskData, TAwaiter> taskFlowDefinition, CancellationToken ct = default)
        {
            // A single timestamp is used for the flow, its tasks, and its awaiters.
            var now = SystemTime.UtcNow;

            // create task flow task data

            var taskFlowData = new TTaskData();
            taskFlowData.InitializeTaskFlow(taskFlowDefinition.Arguments, taskFlowDefinition.FlowOptions, now);
            // The id is written back to the definition here, and that is what the parent flow's
            // awaiters later read.
            var taskFlowId = taskFlowDefinition.Id = await _taskDataStore.CreateAsync(taskFlowData, ct);

            PersistedFlows[taskFlowId] = taskFlowData;

            // create and store all tasks
            foreach (var task in taskFlowDefinition.Tasks)
            {
                var taskData = task.Build(taskFlowDefinition.FlowOptions?.TenantId, taskFlowId, now);
                // Every task id is set before any awaiter is built, so AwaitedId and
                // ContinuationTaskId resolve to stored ids.
                task.Id = await _taskDataStore.CreateAsync(taskData, ct);
            }

            // create and store all flow results
            foreach (var flowResult in taskFlowDefinition.FlowResults)
            {
                var awaitable = flowResult.Item1;
                var continuationOptions = flowResult.Item2;
                // The awaiter waits on the result-producing item and uses this flow's own id as
                // its continuation target.
                taskFlowDefinition.AddAwaiterWithContinuationTaskId(new AwaiterOptions
                {
                    TenantId = taskFlowDefinition.FlowOptions?.TenantId,
                    AwaiterType = AwaiterType.SetFlowResultFromTaskResult,
                    AwaitedId = awaitable.Id,
                    TaskFlowId = taskFlowId,
                    ContinuationOptions = continuationOptions
                }, awaitable, taskFlowId);
            }

            // create and store all awaiters
            Dictionary<Guid, Guid> groupsMap = new Dictionary<Guid, Guid>();
            foreach (var awaiterDef in taskFlowDefinition.Awaiters)
            {
                // Group continuation awaiters have no awaitable, so they keep the group id as
                // their AwaitedId.
                awaiterDef.Options.AwaitedId = awaiterDef.Awaitable?.Id ?? awaiterDef.Options.AwaitedId;
                awaiterDef.Options.TaskFlowId = taskFlowId;
                awaiterDef.Options.TenantId = taskFlowDefinition.FlowOptions?.TenantId;

                // For example, two members with placeholder G and the continuation awaiter
                // awaiting G all get the same new id N. The map is local to this call, so groups
                // never span flows.
                if (awaiterDef.Options.GroupId != null)
                {
                    // align group Ids; copy group awaiters should share a groupId, which is different from the initial group task id
                    Guid initGroupId = awaiterDef.Options.GroupId.Value;
                    if (!groupsMap.TryGetValue(initGroupId, out var groupId))
                    {
                        groupsMap[initGroupId] = groupId = await _taskDataStore.GetNewTaskIdAsync(ct);
                    }

                    awaiterDef.Options.GroupId = groupId;
                    // Only an AwaitedId equal to the placeholder is rewritten. Ordinary task ids
                    // pass through unchanged.
                    awaiterDef.Options.AwaitedId = awaiterDef.Options.AwaitedId == initGroupId ? groupId : awaiterDef.Options.AwaitedId;
                }

                // Build runs after all option edits above, so the entity gets the final ids.
                awaiterDef.Id = await _awaiterService.CreateAwaiterAsync(awaiterDef.Build(now), ct);
            }

            return taskFlowId;
        }

        internal TaskFlowDefinition<TTask, TTaskData, TAwaiter> BuildNewFlow(Action<ITaskFlow> taskFlowBuilder, object arguments, TaskFlowOptions flowOptions, TaskFlowDefinition<TTask, TTaskData, TAwaiter> parentFlow = null)
        {
            var taskFlow = new TaskFlowDefinition<TTask, TTaskData, TAwaiter>(this, arguments, flowOptions, parentFlow);

            // Only parentless calls set MainFlow, and a later parentless call replaces the earlier
            // one.
            if (parentFlow == null) MainFlow = taskFlow;

            FlowsStack.Push(taskFlow);

            taskFlowBuilder?.Invoke(taskFlow);

            FlowsStack.Pop();

            // The flow is added after its delegate returns, so any flows built inside it are
            // listed first.
            DependencyOrderedFlowsList.Add(taskFlow);

            return taskFlow;
        }

        internal void Complete()
        {
        }
    }
}
