/*
 * Registers a background task handler type under the name that ComponentNameManager derives from
 * the handler type and the optional queue name, so handler factories can later look it up.
 */
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.ComponentResolution;

namespace UiPath.Scheduler.AspNetCore
{
    public class BackgroundTaskHandlerFactoryOptions : BaseFactoryOptions
    {
        public void RegisterType<THandler>(string queueName = null)
            where THandler : class, IBackgroundTaskHandler
        {
            RegisterName<THandler>(ComponentNameManager.GetHandlerType<THandler>(queueName));
        }
    }
}
