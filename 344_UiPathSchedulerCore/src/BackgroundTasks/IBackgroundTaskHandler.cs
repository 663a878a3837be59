using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    /// <summary>
    /// Typed handler contract; TTaskInfo lets a handler receive a richer runtime view of the task.
    /// </summary>
    public interface IBackgroundTaskHandler<TArgs, TTaskInfo> : IBackgroundTaskHandler
        where TTaskInfo : IBackgroundTaskRuntimeInfo
    {
        Task<BackgroundTaskResult> ExecuteAsync(TArgs args, TTaskInfo backgroundTask, CancellationToken ct = default);
    }
}
