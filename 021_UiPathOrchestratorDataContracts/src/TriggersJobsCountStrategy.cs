namespace UiPath.Orchestrator.DataContracts
{
    /// <summary>
    /// Which jobs count against a trigger's limit of jobs.
    /// </summary>
    public enum TriggersJobsCountStrategy
    {
        NotStartedAndRunningJobs,
    }
}
