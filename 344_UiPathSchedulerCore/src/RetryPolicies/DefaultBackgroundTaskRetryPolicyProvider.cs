/*
 * Returns the same DefaultBackgroundTaskRetryPolicy instance for every execution context, without
 * reading the context.
 */
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.RetryPolicies
{
    public class DefaultBackgroundTaskRetryPolicyProvider : IBackgroundTaskRetryPolicyProvider
    {
        private readonly DefaultBackgroundTaskRetryPolicy _retryPolicy = new DefaultBackgroundTaskRetryPolicy();

        public IBackgroundTaskRetryPolicy GetRetryPolicy(BackgroundTaskExecutionContext context)
        {
            return _retryPolicy;
        }
    }
}
