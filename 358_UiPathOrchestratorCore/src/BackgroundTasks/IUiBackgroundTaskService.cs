using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.Core.BackgroundTasks
{
    /// <summary>
    /// The orchestrator's background task service for tasks stored as <typeparamref name="T"/>;
    /// the host registers it.
    /// </summary>
    public interface IUiBackgroundTaskService<T> : IBackgroundTaskService<T>
    {
    }
}
