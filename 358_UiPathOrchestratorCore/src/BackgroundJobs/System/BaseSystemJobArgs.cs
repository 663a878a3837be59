namespace UiPath.Orchestrator.Core.BackgroundJobs.System
{
    /// <summary>
    /// Arguments of a system (not tenant-scheduled) background job.
    /// </summary>
    public class BaseSystemJobArgs
    {
    }
}
