namespace UiPath.Scheduler.Core.BackgroundTasks.Extensions;

/// <summary>
/// Defines background task message extensions.
/// </summary>
public static class BackgroundTaskMessageExtensions {
   /// <summary>
   /// Gets a message indicating that a task execution was cancelled by an execution filter and the task was marked as canceled.
   /// </summary>
   /// <param name="backgroundTask">The background task information.</param>
   /// <returns>A message indicating that the task execution was cancelled by an execution filter and the task was marked as canceled.</returns>
   public static string TaskCancelledByExecutionFilterMessage(this IBackgroundTaskInfo backgroundTask)
      => $"Task execution was canceled by an execution filter and task was marked as canceled ({backgroundTask.GetLogInfo()})";

   /// <summary>
   /// Gets a message indicating that a task execution was cancelled by an interceptor and the task was marked as canceled.
   /// </summary>
   /// <param name="backgroundTask">The background task information.</param>
   /// <returns>A message indicating that the task execution was cancelled by an interceptor and the task was marked as canceled.</returns>
   public static string TaskCancelledByInterceptorMessage(this IBackgroundTaskInfo backgroundTask)
      => $"Task execution was canceled by an interceptor and task was marked as canceled ({backgroundTask.GetLogInfo()})";
}
