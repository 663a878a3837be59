/*
 * Holds the stored record of one queued background task: identity, tenant and user keys, handler
 * and serialized arguments, scheduling options and acquisition bookkeeping. Initialize fills a
 * fresh record from enqueue options. Update copies the runtime state of another instance with the
 * same Id. ToTaskData projects the record into a task-data entry with its non-default options
 * serialized. The comparer orders records by priority, then scheduled time, then Id.
 */
using UiPath.Scheduler.Core.BackgroundTasks.Extensions;
using UiPath.Scheduler.Core.Schedules;
using UiPath.Scheduler.Core.Serialization;

namespace UiPath.Scheduler.Core.BackgroundTasks.Model;

/// <summary>
/// TTenantKey and TUserKey are the stored key types. TenantKey and UserKey wrap them as KeyValue,
/// computed on first read and cached in the shadow fields.
/// </summary>
public class BackgroundTaskInfo<TTenantKey, TUserKey> : IBackgroundTaskInfo, IBackgroundTaskRuntimeInfo<TTenantKey, TUserKey> {
   #region Keys

   //shadow property for TenantKey. Lazy initialization is experimental for now.
   //There is no problem with thread-safety. We just want to avoid performance penalty of thread-safe mechanisms (locks, memory barriers)
   //Search for KeyValue.Get usage for more information
   private KeyValue? _tenantKey;


   //shadow property for UserKey. Lazy initialization is experimental for now.
   //There is no problem with thread-safety. We just want to avoid performance penalty of thread-safe mechanisms (locks, memory barriers)
   //Search for KeyValue.Get usage for more information

   private KeyValue? _userKey;

   #endregion

   #region Runtime props

   public long Id { get; set; }
   public Guid UniqueId { get; set; }
   public TTenantKey TenantId { get; set; }
   public virtual KeyValue? TenantKey => KeyValue.Get(TenantId, ref _tenantKey);
   public TUserKey UserId { get; set; }
   public virtual KeyValue? UserKey => KeyValue.Get(UserId, ref _userKey);

   #endregion

   #region Task props

   public BackgroundTaskStatus Status { get; set; } = BackgroundTaskStatus.Ready;
   public Guid? CorrelationId { get; set; }

   public string HandlerType { get; set; } = null!;

   public string Arguments { get; set; } = null!;

   public string? DeduplicationScope { get; set; }

   public int ActivationRequests { get; set; }

   public bool RequiresTransaction { get; set; }
   public BackgroundTaskPriority Priority { get; set; } = BackgroundTaskPriority.Normal;

   public int? TimeoutSeconds { get; set; }
   public int? MaxRetries { get; set; }
   public int RetryCount { get; set; }

   #endregion

   #region Bookkeeping

   public DateTime CreationTime { get; set; } = SystemTime.UtcNow;
   public DateTime ScheduledTime { get; set; } = SystemTime.UtcNow;
   public Guid? ScheduleId { get; set; }
   public Guid? TaskFlowId { get; set; }
   public string? ContextProperties { get; set; }
   public Guid? AcquiredBy { get; set; }
   public DateTime? AcquiredTime { get; set; }
   public DateTime? LeaseTime { get; set; }
   public DateTime? StartTime { get; set; }
   public DateTime? EndTime { get; set; }

   #endregion

   public void SetId(long id) {
      Id = id;
   }

   public virtual void Initialize(IBackgroundTaskQueueConfig queueConfig, string handlerType, string arguments, BackgroundTaskOptions options) {
      var timeNowUtc = SystemTime.UtcNow;

      HandlerType = handlerType;
      Arguments = arguments;

      UniqueId = options.UniqueId ?? default;
      TenantId = options.TenantId.As<TTenantKey>();
      UserId = options.UserId.As<TUserKey>();
      CorrelationId = options.CorrelationId;
      DeduplicationScope = options.DeduplicationScope;
      RequiresTransaction = options.RequiresTransaction;
      // The cast drops fractions of a second, so a 90.7 second timeout is stored as 90.
      TimeoutSeconds = (int?) options.Timeout?.TotalSeconds;
      MaxRetries = options.MaxRetries;
      Priority = options.Priority;

      CreationTime = timeNowUtc;
      ScheduledTime = options.ScheduledTime ?? timeNowUtc;
      // Passing AcquiredBy enqueues the task already acquired by that instance. AcquiredTime is
      // then now, and LeaseTime is now plus the option's AcquiredTimeout or else the queue
      // default. For example, a 5 minute timeout gives a lease ending 5 minutes after creation.
      Status = options.AcquiredBy != null ? BackgroundTaskStatus.Acquired : BackgroundTaskStatus.Ready;

      AcquiredBy = options.AcquiredBy;
      AcquiredTime = options.AcquiredBy != null ? timeNowUtc : null;
      LeaseTime = options.AcquiredBy != null ? timeNowUtc.Add(options.AcquiredTimeout ?? queueConfig.AcquiredTimeout) : null;

      // Only ScheduledBackgroundTaskOptions carry a schedule id; any other option type leaves
      // ScheduleId null.
      ScheduleId = (options as ScheduledBackgroundTaskOptions)?.ScheduleId;
      TaskFlowId = options.TaskFlowId;
      // Null or empty context properties are stored as null rather than as an empty serialized
      // collection.
      ContextProperties = options.ContextProperties?.Any() ?? false ? SerializationHelper.Serialize(options.ContextProperties) : null;
   }

   public virtual void Update(IBackgroundTaskRuntimeInfo backgroundTask) {
      // Prevents merging state from a different task. Only runtime fields are copied, so the
      // handler, arguments and options set by Initialize stay unchanged.
      if (Id != backgroundTask.Id) {
         throw new InvalidOperationException("Updating a background task info is possible only for the same task id");
      }

      Status = backgroundTask.Status;
      RetryCount = backgroundTask.RetryCount;
      ScheduledTime = backgroundTask.ScheduledTime;
      AcquiredBy = backgroundTask.AcquiredBy;
      AcquiredTime = backgroundTask.AcquiredTime;
      LeaseTime = backgroundTask.LeaseTime;
      StartTime = backgroundTask.StartTime;
      EndTime = backgroundTask.EndTime;

      // Context properties are copied only when the source is a full IBackgroundTaskInfo; a
      // runtime-only source leaves them as they are.
      if (backgroundTask is IBackgroundTaskInfo task) {
         ContextProperties = task.ContextProperties;
      }
   }

   public virtual void Update(ContextProperties? contextProperties)
      => ContextProperties = contextProperties?.Any() ?? false ? SerializationHelper.Serialize(contextProperties) : null;

   public void SetTaskId(Guid taskId) {
      UniqueId = taskId;
   }

   public ITaskDataInfo ToTaskData() {
      var options = this.ToTaskOptions();
      // Options are serialized only when they differ from defaults, so a task enqueued with
      // default options yields a null Options string and no Reference.
      return new TaskDataInfo<TTenantKey> {
         Id = UniqueId, Name = HandlerType, Arguments = Arguments, TenantId = TenantId, Options = options is {HasDefaultValues: false} ? SerializationHelper.Serialize(options) : null, Reference = null, TaskFlowId = TaskFlowId, CreationTime = CreationTime
      };
   }
}

public class BackgroundTaskInfo : BackgroundTaskInfo<Guid?, Guid?> {
}

/// <summary>
/// Sorts by Priority enum value, then earlier ScheduledTime first, then lower Id. Two tasks with
/// equal priority and time therefore still get a fixed order.
/// </summary>
public class BackgroundTaskInfoComparer : IComparer<IBackgroundTaskInfo> {
   public int Compare(IBackgroundTaskInfo x, IBackgroundTaskInfo y) {
      int result = x.Priority.CompareTo(y.Priority);
      if (result != 0) {
         return result;
      }

      result = x.ScheduledTime.CompareTo(y.ScheduledTime);
      if (result != 0) {
         return result;
      }
      return x.Id.CompareTo(y.Id);
   }
}
