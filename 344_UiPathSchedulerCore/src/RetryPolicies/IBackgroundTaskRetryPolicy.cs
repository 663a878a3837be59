/*
 * Computes the delay before a task's next retry from the retry arguments.
 */
using System;

namespace UiPath.Scheduler.Core.RetryPolicies
{
    public interface IBackgroundTaskRetryPolicy
    {
        TimeSpan GetRetryInterval(RetryPolicyArgs args);
    }
}
