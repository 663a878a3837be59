/*
 * Computes exponential backoff for retrying a background task from the queue's offset, base and
 * maximum interval and the task's retry count.
 */
using UiPath.Scheduler.Core.BackgroundTasks;
using System;

namespace UiPath.Scheduler.Core.RetryPolicies
{
    public class DefaultBackgroundTaskRetryPolicy : IBackgroundTaskRetryPolicy
    {
        public TimeSpan GetRetryInterval(RetryPolicyArgs args)
        {
            var config = args.QueueConfig;
            return ComputeNextRetryTimeFor(config.RetryOffset, config.RetryBase, args.Task.RetryCount, config.MaxRetryInterval);
        }

        public static TimeSpan ComputeNextRetryTimeFor(TimeSpan retryOffset, double retryBase, double retryCount, TimeSpan maxRetryInterval)
        {
            var maxNextInterval = maxRetryInterval.TotalSeconds;
            double nextInterval;
            // Above 12 retries the interval is built by repeated multiplication that stops as soon
            // as it reaches the cap.
            if (retryCount > 12)
            {
                nextInterval = retryOffset.TotalSeconds;
                for (int i = 0; nextInterval < maxNextInterval && i < retryCount; i++)
                {
                    nextInterval = nextInterval * retryBase;
                }
            }
            else
            {
                // Example: offset 2s, base 2 and count 3 give 2 × 2³ = 16s. Any result at or above
                // the cap returns maxRetryInterval exactly.
                nextInterval = retryOffset.TotalSeconds * Math.Pow(retryBase, retryCount);
            }

            return nextInterval >= maxNextInterval ? maxRetryInterval : TimeSpan.FromSeconds(nextInterval);
        }
    }
}
