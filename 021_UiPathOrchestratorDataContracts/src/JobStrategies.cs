namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// Which robots a started process runs on.
/// </summary>
public enum StartStrategy
{
    All,
    Specific,
    RobotCount,
    JobsCount,
    ModernJobsCount,
}

/// <summary>
/// How a running job is stopped; starts at 1, so a default of 0 matches no strategy.
/// </summary>
public enum StopStrategy
{
    SoftStop = 1,
    Kill,
}

/// <summary>
/// What started a job.
/// </summary>
public enum JobSource
{
    Manual,
    Schedule,
    Agent,
}
