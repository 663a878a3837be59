/*
 * Chooses the retry policy for a given background task execution context.
 */
namespace UiPath.Scheduler.Core.BackgroundTasks;

public interface IBackgroundTaskRetryPolicyProvider
{
    IBackgroundTaskRetryPolicy GetRetryPolicy(BackgroundTaskExecutionContext context);
}
