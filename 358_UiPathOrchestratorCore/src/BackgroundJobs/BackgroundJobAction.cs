namespace UiPath.Orchestrator.Core.BackgroundJobs
{
    /// <summary>
    /// What the scheduler does with a recurring job after a run: nothing, or delete the trigger
    /// that fired it.
    /// </summary>
    public enum BackgroundJobAction
    {
        None,
        Delete,
    }
}
