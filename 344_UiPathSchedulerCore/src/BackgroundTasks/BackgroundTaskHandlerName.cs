using UiPath.Scheduler.Core.ComponentResolution;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    /// <summary>
    /// The registration name of a task handler type (from its handler attribute).
    /// </summary>
    public class BackgroundTaskHandlerName<THandler>
        where THandler : class, IBackgroundTaskHandler
    {
        public string Name => ComponentNameManager.GetHandlerType<THandler>();
    }
}
