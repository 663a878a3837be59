/*
 * Computes a retry delay that grows geometrically with the retry count, offset times base to the
 * power of count, capped at the queue's maximum interval.
 */
namespace UiPath.Scheduler.Core.BackgroundTasks
{
    using System;

    /// <summary>
    /// The default background task retry policy.
    /// The interval is retryOffset * pow(retryBase, retryCount).
    /// Emphasis on retryOffset as the base seconds interval.
    /// </summary>
    public class DefaultBackgroundTaskRetryPolicy : IBackgroundTaskRetryPolicy
    {
        public TimeSpan GetRetryInterval(RetryPolicyArgs args) 
            => ComputeNextRetryTimeFor(args.QueueConfig.RetryOffset, args.QueueConfig.RetryBase, args.Task.RetryCount, args.QueueConfig.MaxRetryInterval);


        public static TimeSpan ComputeNextRetryTimeFor(TimeSpan retryOffset, double retryBase, double retryCount, TimeSpan maxRetryInterval)
        {
            double maxSeconds = maxRetryInterval.TotalSeconds;
            double seconds;
            // Above 12 retries the delay is multiplied step by step, and the loop stops as soon as
            // it reaches the cap.
            if (retryCount > 12)
            {
                seconds = retryOffset.TotalSeconds;
                // The loop body is empty; the multiplication happens in the iterator section.
                for (int i = 0; seconds < maxSeconds && i < retryCount; seconds *= retryBase, i++);
            }
            else
                seconds = retryOffset.TotalSeconds * Math.Pow(retryBase, retryCount);

            // For example, offset 10 s, base 2 and count 3 give 80 s; with a 60 s maximum, 60 s is
            // returned.
            return (seconds < maxSeconds) ? TimeSpan.FromSeconds(seconds) : maxRetryInterval;
        }
    }
}
