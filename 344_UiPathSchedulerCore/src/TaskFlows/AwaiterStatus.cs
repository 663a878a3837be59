namespace UiPath.Scheduler.Core.TaskFlows
{
    /// <summary>
    /// Life of an awaiter: Pending until the awaited item is done, then Ready (its continuation may
    /// run) or Canceled, and Completed once the continuation was handled. Stored as int.
    /// </summary>
    public enum AwaiterStatus
    {
        Pending = 0,
        Ready = 1,
        Completed = 2,
        Canceled = 3
    }
}
