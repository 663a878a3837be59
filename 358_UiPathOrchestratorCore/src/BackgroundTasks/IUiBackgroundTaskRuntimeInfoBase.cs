using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.Core.BackgroundTasks
{
    /// <summary>
    /// A running background task of the orchestrator: tenant and user ids of the orchestrator's
    /// key types.
    /// </summary>
    public interface IUiBackgroundTaskRuntimeInfoBase : IBackgroundTaskRuntimeInfo<int?, long?>
    {
    }
}
