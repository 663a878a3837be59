/*
 * Creates the service state object for a given queue configuration.
 */
namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public interface IBackgroundTaskServiceStateFactory
    {
        BackgroundTaskServiceState Create(IBackgroundTaskQueueConfig queueConfig);
    }
}
