using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Scheduler.Core.BackgroundTasks.Model;

namespace UiPath.Orchestrator.Core.Model.BackgroundTasks
{
    /// <summary>
    /// An orchestrator background task, of a tenant (or the host) and a user.
    /// </summary>
    public class UiBackgroundTask : BackgroundTaskInfo<int?, long?>, IUiBackgroundTaskRuntimeInfo
    {
    }
}
