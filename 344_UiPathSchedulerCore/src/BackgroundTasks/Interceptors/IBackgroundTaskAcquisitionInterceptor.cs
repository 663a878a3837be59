/*
 * Hook called with each enqueued task; the default implementation does nothing.
 */
namespace UiPath.Scheduler.Core.BackgroundTasks.Interceptors {
   internal interface IBackgroundTaskAcquisitionInterceptor {
      Task OnTaskEnqueued(IBackgroundTaskInfo backgroundTaskInfo) {
         return Task.CompletedTask;
      }
   }
}
