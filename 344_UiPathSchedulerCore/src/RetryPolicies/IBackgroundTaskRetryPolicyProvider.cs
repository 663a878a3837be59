/*
 * Picks the retry policy for a task from its current execution context.
 */
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.RetryPolicies
{
    public interface IBackgroundTaskRetryPolicyProvider
    {
        IBackgroundTaskRetryPolicy GetRetryPolicy(BackgroundTaskExecutionContext context);
    }
}
