/*
 * Bundles the queue configuration, task info and execution result that a retry policy reads. These
 * come either from an execution context or are passed directly.
 */
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.RetryPolicies
{
    public class RetryPolicyArgs
    {
        /// <summary>
        /// Reads the three values from the context, so a null context throws here.
        /// </summary>
        public RetryPolicyArgs(BackgroundTaskExecutionContext context)
            : this(context.QueueConfig, context.TaskInfo, context.Result)
        {
        }

        internal RetryPolicyArgs(
            IBackgroundTaskQueueConfig queueConfig,
            IBackgroundTaskInfo task,
            BackgroundTaskResult result)
        {
            QueueConfig = queueConfig;
            Task = task;
            Result = result;
        }

        public IBackgroundTaskQueueConfig QueueConfig { get; }
        public IBackgroundTaskInfo Task { get; }
        public BackgroundTaskResult Result { get; }
    }
}
