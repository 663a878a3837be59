namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// Which robots a process start goes to (as part 452's StartStrategy).
/// </summary>
public enum StartStrategy
{
    All,
    Specific,
    RobotCount
}

/// <summary>
/// How a running job is stopped; starts at 1, so a default of 0 matches no strategy (as part 452's
/// StopStrategy).
/// </summary>
public enum StopStrategy
{
    SoftStop = 1,
    Kill
}
