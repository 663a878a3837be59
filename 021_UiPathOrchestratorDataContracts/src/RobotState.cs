namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// State of a robot's session. The members and their order are those of the robot core's own model
/// (part 452's RobotState).
/// </summary>
public enum RobotState
{
    Available,
    Busy,
    Disconnected,
    Unknown
}
