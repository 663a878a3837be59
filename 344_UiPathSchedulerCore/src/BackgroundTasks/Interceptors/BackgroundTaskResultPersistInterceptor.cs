/*
 * Mirrors a queued task's run into a separate task-data store. Before execution it marks the
 * stored record as started, and the record can turn the run into a delete or a cancel. After
 * execution it writes the final status and the serialized result value. Both steps are skipped
 * when the queue has task data disabled or the store declines the handler type.
 */
using UiPath.Scheduler.Core.BackgroundTasks.Extensions;
using UiPath.Scheduler.Core.Serialization;

namespace UiPath.Scheduler.Core.BackgroundTasks.Interceptors;

public class BackgroundTaskResultPersistInterceptor<TTask> : IBackgroundTaskInterceptor<TTask> where TTask : class, IBackgroundTaskInfo, new() {

   private readonly IBackgroundTaskDataStore<TTask> _taskDataStore;

   public BackgroundTaskResultPersistInterceptor(IBackgroundTaskDataStore<TTask> taskDataStore) {
      _taskDataStore = taskDataStore;
   }

   /// <inheritdoc/>
   public int OrderNo => int.MinValue;

   /// <inheritdoc/>
   public async Task<BackgroundTaskActionResult> HandleTaskStartingAsync(BackgroundTaskExecutionContext executionContext) {
      if (!executionContext.QueueConfig.TaskDataEnabled || !_taskDataStore.ShouldPersist(executionContext.TaskInfo.HandlerType)) {
         return BackgroundTaskActionResult.Execute;
      }
      var result = await _taskDataStore.TrySetStartedAsync(executionContext.TaskInfo.UniqueId);
      // A record that already holds Success, Faulted, Canceled or Skipped means the work finished
      // earlier, so the queued entry is deleted rather than run again. This check comes before the
      // cancellation check, so a finished record wins over a cancellation request.
      if (result != null && result.ResultStatus.IsTaskFinalStatus()) {
         return BackgroundTaskActionResult.Delete;
      }
      if (result != null && result.IsCancellationRequested) {
         return BackgroundTaskActionResult.Cancel;
      }
      return BackgroundTaskActionResult.Execute;
   }

   /// <inheritdoc/>
   public Task HandleTaskStartedAsync(BackgroundTaskExecutionContext executionContext) {
      return Task.CompletedTask;
   }

   /// <inheritdoc/>
   public Task HandleTaskCompletingAsync(BackgroundTaskExecutionContext executionContext) {
      return Task.CompletedTask;
   }

   /// <inheritdoc/>
   public async Task HandleTaskCompletedAsync(BackgroundTaskExecutionContext executionContext) {
      // HasFinalStatus is false for Continue results and for retryable faults, so intermediate
      // runs persist nothing. It also requires a non-null Result, which is why the lines below can
      // use Result!.
      if (!executionContext.QueueConfig.TaskDataEnabled || !executionContext.HasFinalStatus() || !_taskDataStore.ShouldPersist(executionContext.TaskInfo.HandlerType)) {
         return;
      }

      var s = executionContext.Result!.Status;
      var v = SerializationHelper.Serialize(executionContext.Result!.Value);
      executionContext.TaskResultPersisted = await _taskDataStore.UpdateResultAsync(executionContext.TaskInfo.UniqueId, s, v, executionContext.CompletionCancellationToken);
   }
}
