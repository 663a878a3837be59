using UiPath.Scheduler.Core.Serialization;

namespace UiPath.Scheduler.Core.BackgroundTasks.Extensions;

/// <summary>
/// Background task info extensions methods.
/// </summary>
public static class BackgroundTaskInfoExtensions {
   /// <summary>
   /// Gets general information about a background task.
   /// </summary>
   /// <param name="task">The background task.</param>
   /// <returns>A general information about a background task.</returns>
   public static string GetLogInfo(this IBackgroundTaskInfo task) {
      string? reference = null;
      var taskData = task.ToTaskData();
      if (taskData.TaskFlowId != null) {
         // The prefix is added before any reference, and no separator follows the tenant. For
         // example: "Tenant: xFlow(g)".
         reference = $"Flow({taskData.TaskFlowId})" + reference;
      }
      if (!string.IsNullOrWhiteSpace(taskData.Reference)) {
         reference += ", Reference: " + taskData.Reference;
      }

      return $"Id: {taskData.Id}, Handler: {taskData.Name}, Tenant: {task?.TenantKey}{reference}";
   }

   /// <summary>
   /// Gets the task options for given background task.
   /// </summary>
   /// <param name="task">The background task.</param>
   /// <returns>The task options for given background task.</returns>
   public static TaskOptions? ToTaskOptions(this IBackgroundTaskInfo task) {
      // Only the options a task record keeps: a task without a timeout keeps none.
      return new TaskOptions { Priority = task.Priority, Timeout = task.GetTimeout(), MaxRetries = task.MaxRetries, RequiresTransaction = task.RequiresTransaction };
   }

   public static TimeSpan? GetAcquiredTimeout(this IBackgroundTaskInfo task) {
      if (task.AcquiredTime != null) {
         // The lease length is LeaseTime minus AcquiredTime. For example, 12:05 minus 12:00 gives
         // 5 minutes, and null when there is no lease.
         TimeSpan? acquiredTimeout = task.LeaseTime != null ? task.LeaseTime.GetValueOrDefault().Subtract(task.AcquiredTime.Value) : null;
         return acquiredTimeout == TimeSpan.Zero ? null : acquiredTimeout;
      }
      return null;
   }

   /// <summary>
   /// A task queued by a schedule carries the schedule's id.
   /// </summary>
   public static bool IsScheduledTask(this IBackgroundTaskRuntimeInfo task) => task.ScheduleId.HasValue;

   /// <summary>
   /// Name of the database lock that serializes the de-duplicated enqueues of one handler and
   /// de-duplication scope.
   /// </summary>
   public static string GetDeduplicationResourceName(this IBackgroundTaskInfo task) => $"{task.HandlerType}:{task.DeduplicationScope}";

   public static TimeSpan? GetTimeout(this IBackgroundTaskInfo task) => task.TimeoutSeconds != null ? TimeSpan.FromSeconds(task.TimeoutSeconds.GetValueOrDefault()) : null;

   public static int? GetPersistContextPropertyLength(this IBackgroundTaskRuntimeInfo task) => (task as IBackgroundTaskInfo)?.ContextProperties?.Length;
}
