namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// The kind of robot session a job runs in: unattended (started by the orchestrator) or attended
/// (started by a user at the robot).
/// </summary>
public enum JobType
{
    Unattended,
    Attended
}

/// <summary>
/// How a robot is bound to machines: to one (standard) or to any of a template's (floating).
/// </summary>
public enum RobotHostingType
{
    Standard,
    Floating
}
