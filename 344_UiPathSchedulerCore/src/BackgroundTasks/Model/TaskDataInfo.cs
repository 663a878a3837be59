/*
 * Stores one task-data entry: the name, arguments, serialized options and tenant of a task or task
 * flow, plus its result status, result value, cancellation flag and timing. Initialize fills an
 * entry for a single task item and InitializeTaskFlow fills one for a task flow. Both reset Id,
 * which SetId assigns afterwards.
 */
using UiPath.Scheduler.Core.Serialization;
using UiPath.Scheduler.Core.TaskFlows;

namespace UiPath.Scheduler.Core.BackgroundTasks.Model;
public class TaskDataInfo<TTenantKey> : ITaskDataInfo<TTenantKey> {
   #region Keys

   //shadow property for TenantKey. Lazy initialization is experimental for now.
   //There is no problem with thread-safety. We just want to avoid performance penalty of thread-safe mechanisms (locks, memory barriers)
   //Search for KeyValue.Get usage for more information

   private KeyValue? _tenantKey;
   public virtual KeyValue? TenantKey => KeyValue.Get(TenantId, ref _tenantKey);

   #endregion

   public Guid Id { get; set; }
   public TTenantKey TenantId { get; set; }
   public TaskItemType TaskType { get; set; }
   public string? Name { get; set; }
   public string? Arguments { get; set; }
   public string? Options { get; set; }
   public string? Reference { get; set; }
   public Guid? TaskFlowId { get; set; }
   public TaskResultStatus? ResultStatus { get; set; }
   public string? ResultValue { get; set; }
   public bool IsCancellationRequested { get; set; }
   public DateTime CreationTime { get; set; }
   public DateTime? StartTime { get; set; }
   public DateTime? EndTime { get; set; }

   public virtual void Initialize(TaskItemType taskType, string name, string arguments, TaskOptions? options, KeyValue tenantId, string reference, Guid taskFlowId, DateTime creationTime) {
      Id = default;
      TaskType = taskType;
      Name = name;
      Arguments = arguments;
      // Default options are stored as null, the same rule ToTaskData in the task info follows.
      Options = options is {HasDefaultValues: false} ? SerializationHelper.Serialize(options) : null;
      TenantId = tenantId.As<TTenantKey>();
      Reference = reference;
      TaskFlowId = taskFlowId;
      CreationTime = creationTime;
   }

   /// <summary>
   /// Reference and TaskFlowId are left untouched here; SetTaskFlowId sets the flow id separately.
   /// </summary>
   public virtual void InitializeTaskFlow(string? arguments, TaskFlowOptions? flowOptions, DateTime creationTime) {
      Id = default;
      TaskType = TaskItemType.TaskFlow;
      Name = flowOptions?.Name;
      Arguments = arguments;
      // Without flow options the entry gets the default tenant id and no name or serialized
      // options.
      TenantId = flowOptions != null ? flowOptions.TenantId.As<TTenantKey>() : default!;
      Options = flowOptions is {HasDefaultValues: false} ? SerializationHelper.Serialize(flowOptions) : null;
      CreationTime = creationTime;
   }


   public void SetId(Guid id) {
      Id = id;
   }

   public void SetTaskFlowId(Guid? taskFlowId) {
      TaskFlowId = taskFlowId;
   }
}
