using UiPath.Orchestrator.Core.BackgroundTasks;

namespace UiPath.Orchestrator.Core.Interfaces
{
    /// <summary>
    /// The running orchestrator background task that a handler is given.
    /// </summary>
    public interface IUiBackgroundTaskRuntimeInfo : IUiBackgroundTaskRuntimeInfoBase
    {
    }
}
