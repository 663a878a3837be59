namespace UiPath.Scheduler.Core.BackgroundTasks
{
    /// <summary>
    /// The arguments for <see cref="IBackgroundTaskRetryPolicyProvider" />
    /// </summary>
    public class RetryPolicyArgs
    {
        /// <summary>
        /// Initializes a instance of <see cref="RetryPolicyArgs" />
        /// </summary>
        /// <param name="context">The task execution context.</param>
        public RetryPolicyArgs(BackgroundTaskExecutionContext context) : this(context.QueueConfig, context.TaskInfo, context.Result)
        {
        }

        /// <summary>
        /// Takes the three values directly so args can be built without an execution context; the
        /// public constructor reads them from one.
        /// </summary>
        internal RetryPolicyArgs(IBackgroundTaskQueueConfig queueConfig, IBackgroundTaskInfo task, BackgroundTaskResult result)
        {
            QueueConfig = queueConfig;
            Task = task;
            Result = result;
        }

        /// <summary>
        /// The queue configuration.
        /// </summary>
        public IBackgroundTaskQueueConfig QueueConfig { get; }

        /// <summary>
        /// The task information.
        /// </summary>
        public IBackgroundTaskInfo Task { get; }

        /// <summary>
        /// The task result.
        /// </summary>
        public BackgroundTaskResult Result { get; }
    }
}
