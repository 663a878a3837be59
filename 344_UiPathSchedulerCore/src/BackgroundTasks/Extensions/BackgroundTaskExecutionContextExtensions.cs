namespace UiPath.Scheduler.Core.BackgroundTasks.Extensions;

/// <summary>
/// Background task runtime info extensions methods
/// </summary>
public static class BackgroundTaskExecutionContextExtensions {
   /// <summary>
   /// Checks if the task has final status
   /// </summary>
   public static bool HasFinalStatus(this BackgroundTaskExecutionContext executionContext) => executionContext.Result.IsTaskStatusFinal();

   /// <summary>
   /// Checks if the task has final status for given filters
   /// </summary>
   public static bool HasFinalStatusFor(this BackgroundTaskExecutionContext executionContext, TaskResultStatus? resultStatus = null, params string[] handlerTypes) {
      // A null resultStatus matches any status. An empty handler list never matches.
      return executionContext.Result.IsTaskStatusFinal() && (resultStatus ?? executionContext.ResultStatus) == executionContext.ResultStatus && handlerTypes.Contains(executionContext.TaskInfo.HandlerType);
   }

   /// <summary>
   /// Checks if the task has final status for given filters
   /// </summary>
   public static bool HasFinalStatusFor(this BackgroundTaskExecutionContext executionContext, params string[] handlerTypes) => HasFinalStatusFor(executionContext, null, handlerTypes);

   /// <summary>
   /// Returns <span class="langword">true</span> if task has remaining retries
   /// </summary>
   public static bool HasRemainingRetries(this BackgroundTaskExecutionContext executionContext) {
      // -1 means unlimited retries. Otherwise the task MaxRetries, or the queue MaxRetries, is
      // compared. For example, with max 3, RetryCount 0 to 2 may retry and 3 may not.
      return executionContext.TaskInfo != null && (executionContext.TaskInfo.MaxRetries == -1 || executionContext.TaskInfo.RetryCount < (executionContext.TaskInfo.MaxRetries ?? executionContext.QueueConfig.MaxRetries));
   }

   /// <summary>
   /// Determines whether the specified task result is a final status.
   /// </summary>
   /// <param name="taskResult">The task result.</param>
   /// <returns>
   /// <c>true</c> if the specified task result is a final status; otherwise, <c>false</c>.
   /// </returns>
   public static bool IsTaskStatusFinal(this BackgroundTaskResult? taskResult) {
      // Continue and faulted-but-retryable results are not final, and null is never final.
      return taskResult != null && taskResult.Status != TaskResultStatus.Continue && !taskResult.IsTaskFailedRetryable();
   }

   /// <summary>
   /// Determines whether the specified task result is a faulted status and retryable.
   /// </summary>
   /// <param name="taskResult">The task result.</param>
   /// <returns>
   /// <c>true</c> if the specified task result is faulted and retryable; otherwise, <c>false</c>.
   /// </returns>
   public static bool IsTaskFailedRetryable(this BackgroundTaskResult? taskResult) {
      return taskResult?.Status == TaskResultStatus.Faulted && (taskResult?.ShouldRetry ?? false);
   }
   
   /// <summary>
   /// Determines whether the specified task result is for a task continuation.
   /// </summary>
   /// <param name="taskResult">The task result.</param>
   /// <returns>
   /// <c>true</c> if the specified task result is for a task continuation; otherwise, <c>false</c>.
   /// </returns>
   public static bool IsTaskContinuation(this BackgroundTaskResult? taskResult) {
      // Continue counts as a plain continuation unless both an awaited id and an awaited type are
      // set. In that case it is awaiting a result instead.
      return taskResult?.Status == TaskResultStatus.Continue && (taskResult?.AwaitedIdentifier == null || !taskResult.AwaitedType.HasValue);
   }

   /// <summary>
   /// Determines whether the specified task result is for a task waiting for result
   /// </summary>
   /// <param name="taskResult">The task result.</param>
   /// <returns>
   /// <c>true</c> if the specified task result is for a task waiting for result; otherwise, <c>false</c>.
   /// </returns>
   public static bool IsTaskAwaitingResult(this BackgroundTaskResult? taskResult) {
      return taskResult?.Status == TaskResultStatus.Continue && (taskResult?.AwaitedIdentifier != null && taskResult.AwaitedType.HasValue);
   }
}
