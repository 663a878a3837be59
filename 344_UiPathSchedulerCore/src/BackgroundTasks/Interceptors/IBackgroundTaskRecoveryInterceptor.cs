/*
 * Hooks for tasks whose acquisition or running time expired. Both default to no-ops, so an
 * implementer overrides only the one it needs.
 */
namespace UiPath.Scheduler.Core.BackgroundTasks.Interceptors {
   internal interface IBackgroundTaskRecoveryInterceptor {
      Task OnTaskAcquiredTimeout(IBackgroundTaskInfo backgroundTask) {
         return Task.CompletedTask;
      }

      Task OnTaskRunningTimeout(IBackgroundTaskInfo backgroundTask, BackgroundTaskExecutionContext context) {
         return Task.CompletedTask;
      }
   }
}
