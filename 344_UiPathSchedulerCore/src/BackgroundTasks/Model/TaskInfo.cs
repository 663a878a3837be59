/*
 * Captures a task's five identifiers once, at construction, into read-only properties, so later
 * changes to the source's properties are not reflected.
 */
namespace UiPath.Scheduler.Core.BackgroundTasks.Model;
public class TaskInfo : ITaskIdInfo {
   public TaskInfo(ITaskIdInfo taskInfo) {
      Id = taskInfo.Id;
      UniqueId = taskInfo.UniqueId;
      TenantKey = taskInfo.TenantKey;
      TaskFlowId = taskInfo.TaskFlowId;
      CorrelationId = taskInfo.CorrelationId;
   }

   public long Id { get; }
   public Guid UniqueId { get; }
   public KeyValue? TenantKey { get; }
   public Guid? TaskFlowId { get; }
   public Guid? CorrelationId { get; }
}
