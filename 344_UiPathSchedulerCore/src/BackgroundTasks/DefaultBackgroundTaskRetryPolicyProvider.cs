namespace UiPath.Scheduler.Core.BackgroundTasks
{
    /// <summary>
    /// The default background task retry policy provider that returns a <see cref="DefaultBackgroundTaskRetryPolicy"/>
    /// instance for all tasks.
    /// </summary>
    public class DefaultBackgroundTaskRetryPolicyProvider : IBackgroundTaskRetryPolicyProvider
    {
        /// <summary>
        /// One shared instance serves every task, since the policy holds no per-task state.
        /// </summary>
        private readonly DefaultBackgroundTaskRetryPolicy _retryPolicy = new();

        public IBackgroundTaskRetryPolicy GetRetryPolicy(BackgroundTaskExecutionContext context) => _retryPolicy;
    }
}
