/*
 * Front end of one background task queue. It serializes arguments, builds a task record of type T
 * and writes it through the queue store, and forwards delete, reschedule, unlock and query calls
 * to the same store. When the config marks the instance as a processor, the four-argument
 * constructor also builds the shared state, the acquisition, execution and recovery services and
 * the execution filter. Start, execute, cancel and cleanup then drive those three services
 * together. Otherwise those members stay null, and methods using them check the processor flag or
 * use null-conditional calls.
 */
using UiPath.Scheduler.Core.Serialization;
using UiPath.Scheduler.Core.Services;
using UiPath.Scheduler.Core.ComponentResolution;
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.Core.BackgroundTasks.Model;

namespace UiPath.Scheduler.Core.BackgroundTasks.Services;

public class BackgroundTaskService<T> : BaseRunnableService, IBackgroundTaskService<T>
   where T : class, IBackgroundTaskInfo, new() {
   private readonly bool _isProcessor;

   internal readonly BackgroundTaskQueueAcquisitionService _acquisitionService;
   internal readonly BackgroundTaskQueueExecutionService _executionService;
   internal readonly BackgroundTaskQueueRecoveryService _recoveryService;

   internal readonly IBackgroundTaskExecutionFilter _executionFilter;

   /// <summary>
   /// This constructor alone creates no processor components, so the instance can enqueue and query
   /// but never executes tasks.
   /// </summary>
   public BackgroundTaskService(IBackgroundTaskQueueConfig queueConfig, IBackgroundTaskQueueStore queueStore, IBackgroundTaskServices services) {
      QueueConfig = queueConfig;
      QueueStore = queueStore;
      Services = services;
      LogServiceEvents = true;
   }

   public BackgroundTaskService(IBackgroundTaskQueueConfig queueConfig, IBackgroundTaskQueueStore queueStore, IBackgroundTaskRunnerService taskRunnerService, IBackgroundTaskServices services)
      : this(queueConfig, queueStore, services) {
      TaskRunnerService = taskRunnerService;
      // The assignment inside the condition records the flag that every later processor check
      // reads. A missing state factory falls back to a default BackgroundTaskServiceState, and the
      // acquisition and execution services share that one state object.
      if (_isProcessor = queueConfig.IsProcessor) {
         ServiceState = services.ServiceStateFactory?.Create(queueConfig) ?? new BackgroundTaskServiceState(queueConfig);
         _acquisitionService = new BackgroundTaskQueueAcquisitionService(QueueConfig, QueueStore, ServiceState, TaskRunnerService, Services);
         _executionService = new BackgroundTaskQueueExecutionService(QueueConfig, QueueStore, ServiceState, TaskRunnerService, Services);
         _recoveryService = new BackgroundTaskQueueRecoveryService(QueueConfig, QueueStore, TaskRunnerService, Services);
         _executionFilter = services.ExecutionFilter ?? DefaultBackgroundTaskExecutionFilter.Instance;
      }
   }

   /// <inheritdoc />
   public IBackgroundTaskQueueConfig QueueConfig { get; }

   /// <inheritdoc />
   public IBackgroundTaskQueueStore QueueStore { get; }

   /// <inheritdoc />
   public IBackgroundTaskRunnerService? TaskRunnerService { get; }

   /// <inheritdoc />
   public IBackgroundTaskServices Services { get; }

   /// <inheritdoc />
   public BackgroundTaskServiceState? ServiceState { get; }

   /// <inheritdoc />
   public override string ServiceName { get; } = "BackgroundTasksQueueService";

   /// <inheritdoc />
   public virtual async Task<IBackgroundTaskInfo> EnqueueAsync<THandler>(object args, BackgroundTaskOptions? options = null, CancellationToken ct = default) where THandler : class, IBackgroundTaskHandler {
      if (args == null) {
         throw new ArgumentNullException(nameof(args));
      }

      // CheckArguments resolves the handler name for this queue from the handler type, the
      // argument object and T. The string overload then serializes args.
      var resolution = BackgroundTaskHandlerTypeInfo.CheckArguments(typeof(THandler), QueueConfig.QueueName, args, typeof(T));
      return await EnqueueAsync(resolution.Name, args, options, ct);
   }

   /// <inheritdoc />
   public virtual Task<IBackgroundTaskInfo> EnqueueAsync(string handlerType, object args, BackgroundTaskOptions? options = null, CancellationToken ct = default) {
      var arguments = SerializationHelper.Serialize(args);
      return EnqueueAsync(handlerType, arguments, options, ct);
   }

   /// <inheritdoc />
   public virtual async Task<IBackgroundTaskInfo> EnqueueAsync(string handlerType, string arguments, BackgroundTaskOptions? options = null, CancellationToken ct = default) {
      if (options == null) {
         options = new BackgroundTaskOptions();
      }

      // The record is returned only after the store write completes.
      var taskInfo = CreateTaskInfo(handlerType, arguments, options);
      await QueueStore.EnqueueAsync(taskInfo, ct);


      return taskInfo;
   }

   /// <inheritdoc />
   public virtual Task<bool> DeleteAsync(long taskId, CancellationToken ct = default) {
      return QueueStore.DeleteAsync(taskId, ct);
   }

   /// <inheritdoc />
   public virtual Task<bool> UpdateScheduledTimeAsync(long taskId, DateTime scheduledTimeUtc, CancellationToken ct = default) {
      // A time already in the past is raised to the current time, so a reschedule never places a
      // task before now.
      if (scheduledTimeUtc < SystemTime.UtcNow) {
         scheduledTimeUtc = SystemTime.UtcNow;
      }
      return QueueStore.UpdateScheduledTimeAsync(taskId, scheduledTimeUtc, ct);
   }

   /// <inheritdoc />
   public virtual async Task<bool> UnlockAsync(long taskId, Guid serviceInstanceId, CancellationToken ct = default) {
      // Passes a single-element id list. The call reports success when the store released at least
      // one task, so a count of 0 gives false.
      var n = await QueueStore.ReleaseAcquiredForExecutionAsync(new[] {taskId}, serviceInstanceId, default, ct);
      return 0 < n;
   }

   /// <inheritdoc />
   public virtual async Task TriggerExecuteAsync() {
      // Wakes acquisition only on a running processor whose execution filter reports the service
      // enabled; otherwise the call returns without doing anything.
      if (!_isProcessor || !IsRunning || !await _executionFilter.IsServiceEnabledAsync(ServiceState)) {
         return;
      }
      _acquisitionService.TriggerExecute();
   }

   public virtual Task<IList<IBackgroundTaskInfo>> GetAcquiredTasksAsync(Guid serviceInstanceId, CancellationToken ct = default) {
      return QueueStore.GetAcquiredTasksAsync(serviceInstanceId, ct);
   }

   public virtual async Task<BackgroundTaskResult> ExecuteAsync(IBackgroundTaskInfo task, CancellationToken ct = default) {
      // Direct execution goes through the execution service, which exists only on processors,
      // hence the exception rather than a null dereference.
      if (!_isProcessor) {
         throw new NotSupportedException("Execution is not supported on non-processor service instances");
      }

      return await _executionService.InternalExecuteTaskAsync(task, ct);
   }

   /// <inheritdoc />
   public virtual Task<BackgroundTaskCount> GetTaskCountByCorrelationIdAsync(Guid correlationId, CancellationToken ct = default) {
      return QueueStore.GetTaskCountByCorrelationIdAsync(correlationId, ct);
   }

   /// <inheritdoc />
   public virtual Task<IList<IBackgroundTaskInfo>> GetScheduledTasksAsync(Guid scheduleId, CancellationToken ct = default) {
      return QueueStore.GetScheduledTasksAsync(scheduleId, ct);
   }

   /// <summary>
   /// Overridable factory: T must have a parameterless constructor, and Initialize fills the new
   /// instance from the queue config and options.
   /// </summary>
   protected virtual IBackgroundTaskInfo CreateTaskInfo(string handlerType, string arguments, BackgroundTaskOptions options) {
      //instance of typed parameter is created
      var item = new T();
      //item is initialized
      item.Initialize(QueueConfig, handlerType, arguments, options);
      return item;
   }

   protected override Task InternalStartExecuteAsync(CancellationToken ct) {
      if (!_isProcessor) {
         return Task.CompletedTask;
      }
      // The three processor services are started concurrently, and the returned task completes
      // once all three start tasks complete.
      return Task.WhenAll(
         _acquisitionService.StartAsync(ct),
         _executionService.StartAsync(ct),
         _recoveryService.StartAsync(ct)
      );
   }

   protected override Task OnExecuteAsync(CancellationToken ct) {
      if (!_isProcessor) {
         return Task.CompletedTask;
      }
      // Completes only when the acquisition, execution and recovery loops have all ended, and
      // faults if any of them faults.
      return Task.WhenAll(
         _acquisitionService.ExecutorTask,
         _executionService.ExecutorTask,
         _recoveryService.ExecutorTask
      );
   }

   protected internal override void SetCanceled() {
      // The shared state is completed only while disposing; a plain cancellation leaves it open.
      // Child services are canceled before the base class is.
      if(_disposing) ServiceState?.Complete();
      _acquisitionService?.SetCanceled();
      _executionService?.SetCanceled();
      _recoveryService?.SetCanceled();
      base.SetCanceled();
   }

   protected override void OnCleanup() {
      // Child services are disposed before the shared state they use, and then the base cleanup
      // runs.
      _acquisitionService?.Dispose();
      _executionService?.Dispose();
      _recoveryService?.Dispose();
      ServiceState?.Dispose();
      base.OnCleanup();
   }

   protected override string GetServiceInfo()
      => this.GetServiceInfoForQueueConfig(QueueConfig);
}
