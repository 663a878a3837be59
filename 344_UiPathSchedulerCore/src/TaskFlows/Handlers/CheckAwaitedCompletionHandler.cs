/*
 * Background task handler that passes a stored completion-check request to the awaiter service.
 * The args carry the awaited identifier, its item type and an optional source task id, and the
 * running task's runtime info is converted to flow info for the call. It reports success once the
 * service call returns, and any exception from the service propagates out of ExecuteAsync.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Serialization;
using UiPath.Scheduler.Core.TaskFlows.Extensions;

namespace UiPath.Scheduler.Core.TaskFlows.Handlers
{
    public class CheckAwaitedCompletionArgs
    {
        public string Identifier { get; set; }
        public TaskItemType Type { get; set; }
        /// <summary>
        /// May be null and is passed to the service unchanged.
        /// </summary>
        public Guid? SourceTaskId { get; set; }
    }

    [BackgroundTaskHandler(Name)]
    [TaskDataPersist(false)]
    public class CheckAwaitedCompletionHandler<TTask, TAwaiter> : IBackgroundTaskHandler<CheckAwaitedCompletionArgs>
        where TTask : class, IBackgroundTaskInfo, new()
        where TAwaiter : class, IAwaiterInfo, new()
    {
        private const string Name = "CheckAwaitedCompletionHandler_{0}";
        private readonly IBackgroundTaskAwaiterService<TTask> _awaiterService;

        public CheckAwaitedCompletionHandler(IBackgroundTaskAwaiterService<TTask> awaiterService)
        {
            _awaiterService = awaiterService;
        }
        
        public async Task<BackgroundTaskResult> ExecuteAsync(CheckAwaitedCompletionArgs args,
            IBackgroundTaskRuntimeInfo backgroundTask,
            CancellationToken ct = default)
        {
            await _awaiterService.CheckAwaitedCompletionAsync(args.Identifier,
                args.Type,
                backgroundTask.ToTaskFlowInfo(),
                args.SourceTaskId,
                cancellationToken: ct);

            return BackgroundTaskResult.Ok;

        }
    }
}
