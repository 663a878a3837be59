/*
 * Background task handler that starts a task flow from its stored data. It loads the flow's task
 * data by id, deserializes the stored options into TaskFlowOptions and hands both to the awaiter
 * service's InitializeFlowAsync, passing null for the third argument.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Serialization;

namespace UiPath.Scheduler.Core.TaskFlows.Handlers
{
    public class InitializeFlowArgs
    {
        public Guid TaskFlowId { get; set; }
    }

    [BackgroundTaskHandler(Name)]
    [TaskDataPersist(false)]
    public class InitializeFlowHandler<TTask, TAwaiter> : IBackgroundTaskHandler<InitializeFlowArgs>
        where TTask : class, IBackgroundTaskInfo, new()
        where TAwaiter : class, IAwaiterInfo, new()
    {
        private const string Name = "InitializeFlowHandler_{0}";
        private readonly IBackgroundTaskAwaiterService<TTask> _awaiterService;
        private readonly IBackgroundTaskDataStore<TTask> _taskDataStore;
        private readonly IBackgroundTaskAwaiterStore<TAwaiter> _awaiterStore;

        public InitializeFlowHandler(IBackgroundTaskAwaiterService<TTask> awaiterService,
            IBackgroundTaskDataStore<TTask> taskDataStore,
            IBackgroundTaskAwaiterStore<TAwaiter> awaiterStore)
        {
            _awaiterService = awaiterService;
            _taskDataStore = taskDataStore;
            _awaiterStore = awaiterStore;
        }
        
        public async Task<BackgroundTaskResult> ExecuteAsync(InitializeFlowArgs args,
            IBackgroundTaskRuntimeInfo backgroundTask,
            CancellationToken ct = default)
        {
            var taskFlow = await _taskDataStore.GetAsync(args.TaskFlowId, ct);
            // A flow whose data can no longer be found is reported as success, so the run ends
            // without initialization and without an error.
            if (taskFlow is null)
            {
                return BackgroundTaskResult.Ok;
            }

            // The stored options are deserialized again on every run, before the service is
            // called.
            var flowOptions = taskFlow.Options.Deserialize<TaskFlowOptions>();
            await _awaiterService.InitializeFlowAsync(taskFlow, flowOptions, null, ct);

            return BackgroundTaskResult.Ok;
        }
    }
}
