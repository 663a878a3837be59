/*
 * Holds the sentinel -1 used for an unlimited retry count.
 */
namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public class RetryPolicyConstants
    {
        public const int InfiniteRetries = -1;
    }
}
