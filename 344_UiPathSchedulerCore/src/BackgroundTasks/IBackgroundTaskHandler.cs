using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    /// <summary>
    /// Marks a background task handler; handlers implement one of the generic forms below.
    /// </summary>
    public interface IBackgroundTaskHandler
    {
    }

    /// <summary>
    /// Handler whose task info is the plain runtime view of the task.
    /// </summary>
    public interface IBackgroundTaskHandler<TArgs> : IBackgroundTaskHandler<TArgs, IBackgroundTaskRuntimeInfo>
    {
    }

    /// <summary>
    /// Typed handler contract; TTaskInfo lets a handler receive a richer runtime view of the task.
    /// </summary>
    public interface IBackgroundTaskHandler<TArgs, TTaskInfo> : IBackgroundTaskHandler
        where TTaskInfo : IBackgroundTaskRuntimeInfo
    {
        Task<BackgroundTaskResult> ExecuteAsync(TArgs args, TTaskInfo backgroundTask, CancellationToken ct = default);
    }
}
