namespace UiPath.Scheduler.Core.BackgroundTasks.Model;

/// <summary>
/// Represents a background task count
/// </summary>
public class BackgroundTaskCount {

   /// <summary>
   /// Total count of background tasks that are waiting for correlation
   /// </summary>
   public int WaitingForCorrelationCount { get; set; }

   /// <summary>
   /// Total count of background tasks that are ready to be executed
   /// </summary>
   public int ReadyCount { get; set; }

   /// <summary>
   /// Total count of background tasks that have already been acquired
   /// </summary>
   public int AcquiredCount { get; set; }

   /// <summary>
   /// Total count of background tasks that are running 
   /// </summary>
   public int RunningCount { get; set; }

   /// <summary>
   /// Total count of background tasks that faulted
   /// </summary>
   public int FaultedCount { get; set; }

   /// <summary>
   /// Total count of background tasks that timedout
   /// </summary>
   public int TimeoutCount { get; set; }

   /// <summary>
   /// Total count of background tasks canceled
   /// </summary>
   public int CanceledCount { get; set; }
}
