namespace UiPath.Scheduler.Core.BackgroundTasks.Extensions;

/// <summary>
/// Background task result status extensions methods
/// </summary>
public static class BackgroundTaskResultStatusExtensions {

   /// <summary>
   /// Determines whether the specified task result status is a final status.
   /// </summary>
   /// <param name="resultStatus">The result status.</param>
   /// <returns>
   /// <c>true</c> if the specified task result is a final status; otherwise, <c>false</c>.
   /// </returns>
   public static bool IsTaskFinalStatus(this TaskResultStatus? resultStatus) {
      // A null status or any other value is not final.
      return resultStatus is TaskResultStatus.Success or TaskResultStatus.Faulted or TaskResultStatus.Canceled or TaskResultStatus.Skipped;
   }
}
