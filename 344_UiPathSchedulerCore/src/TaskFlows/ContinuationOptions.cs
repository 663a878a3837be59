using System;

namespace UiPath.Scheduler.Core.TaskFlows
{
    /// <summary>
    /// On which outcomes of the awaited item a continuation runs; None runs it on any outcome.
    /// Stored as int flags.
    /// </summary>
    [Flags]
    public enum ContinuationOptions
    {
        None = 0,
        OnSuccess = 1,
        OnFaulted = 2,
        OnCanceled = 4
    }
}
