/*
 * Registers a scheduler type under the schedule type name ComponentNameManager derives from it,
 * for DefaultSchedulerFactory to look up.
 */
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.ComponentResolution;

namespace UiPath.Scheduler.AspNetCore
{
    public class SchedulerFactoryOptions : BaseFactoryOptions
    {
        public void RegisterType<TScheduler>()
            where TScheduler : class, IScheduler
        {
            RegisterName<TScheduler>(ComponentNameManager.GetScheduleType<TScheduler>());
        }
    }
}
