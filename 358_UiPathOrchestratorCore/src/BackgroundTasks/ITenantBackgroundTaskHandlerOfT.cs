using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.Core.BackgroundTasks
{
    /// <summary>
    /// A tenant background task handler of the given arguments and task information.
    /// </summary>
    public interface ITenantBackgroundTaskHandler<TArgs, TTaskInfo> : IBackgroundTaskHandler<TArgs, TTaskInfo>, ITenantBackgroundTaskHandler
        where TTaskInfo : IBackgroundTaskRuntimeInfo
    {
    }
}
