namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// State of a job. The members and their order are those of the robot's own model of the job
/// state (part 014's JobState), so both sides read the same numbers.
/// </summary>
public enum JobState
{
    Pending,
    Running,
    Stopping,
    Terminating,
    Faulted,
    Successful,
    Stopped
}
