/*
 * Background task handler that turns a queued cancellation request into a call to the awaiter
 * service. The args carry only the id of the task to cancel, and ExecuteAsync forwards that id
 * with the cancellation token and reports success once the call returns.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.TaskFlows.Handlers
{
    public class RequestTaskCancellationArgs
    {
        public Guid Id { get; set; }
    }

    [BackgroundTaskHandler(Name)]
    [TaskDataPersist(false)]
    public class RequestTaskCancellationHandler<TTask, TAwaiter> : IBackgroundTaskHandler<RequestTaskCancellationArgs>
        where TTask : class, IBackgroundTaskInfo, new()
        where TAwaiter : class, IAwaiterInfo, new()
    {
        private const string Name = "RequestTaskCancellationHandler_{0}";
        private readonly IBackgroundTaskAwaiterService<TTask> _awaiterService;

        public RequestTaskCancellationHandler(IBackgroundTaskAwaiterService<TTask> awaiterService)
        {
            _awaiterService = awaiterService;
        }

        public async Task<BackgroundTaskResult> ExecuteAsync(RequestTaskCancellationArgs args,
            IBackgroundTaskRuntimeInfo backgroundTask,
            CancellationToken ct = default)
        {
            // The service's own result is not inspected, and errors propagate out of the handler.
            await _awaiterService.RequestCancellationAsync(args.Id, ct);
            return BackgroundTaskResult.Ok;
        }
    }
}
