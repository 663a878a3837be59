/*
 * Background task handler that applies a stored awaiter completion. Its args name the awaiter, its
 * type, the target status, an optional group and an optional continuation task. ExecuteAsync
 * passes these, with the running task's flow info, to the awaiter service's
 * TryCompleteTaskAwaiterAsync.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.TaskFlows.Extensions;

namespace UiPath.Scheduler.Core.TaskFlows.Handlers
{
    public class CompleteTaskAwaiterArgs
    {
        public Guid AwaiterId { get; set; }
        public AwaiterType AwaiterType { get; set; }
        public Guid? GroupId { get; set; }
        public AwaiterStatus Status { get; set; }
        public Guid? ContinuationTaskId { get; set; }
    }

    [BackgroundTaskHandler(Name)]
    [TaskDataPersist(false)]
    public class CompleteTaskAwaiterHandler<TTask, TAwaiter> : IBackgroundTaskHandler<CompleteTaskAwaiterArgs>
        where TTask : class, IBackgroundTaskInfo, new()
        where TAwaiter : class, IAwaiterInfo, new()
    {
        private const string Name = "CompleteTaskAwaiterHandler_{0}";
        private readonly IBackgroundTaskAwaiterService<TTask> _awaiterService;

        public CompleteTaskAwaiterHandler(IBackgroundTaskAwaiterService<TTask> awaiterService)
        {
            _awaiterService = awaiterService;
        }
        
        public async Task<BackgroundTaskResult> ExecuteAsync(CompleteTaskAwaiterArgs args,
            IBackgroundTaskRuntimeInfo backgroundTask,
            CancellationToken ct = default)
        {
            await _awaiterService.TryCompleteTaskAwaiterAsync(args.AwaiterId,
                args.AwaiterType,
                args.Status,
                args.GroupId,
                args.ContinuationTaskId,
                backgroundTask.ToTaskFlowInfo(),
                ct);

            // The outcome of the try-call is awaited but not inspected, so a completion the
            // service declines still counts as a successful run.
            return BackgroundTaskResult.Ok;

        }
    }
}
