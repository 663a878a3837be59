namespace UiPath.Orchestrator.Core.BackgroundJobs
{
    /// <summary>
    /// What the scheduler does with a recurring job after a run. No part in the build names a
    /// member yet; members come with the parts that name them.
    /// </summary>
    public enum BackgroundJobAction
    {
    }
}
