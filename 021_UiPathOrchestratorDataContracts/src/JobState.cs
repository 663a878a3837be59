namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// State of an Orchestrator job. The members and their order are those of the robot's own model
/// of the job state (UiPath.Models.JobState), so both sides read the same numbers.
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
