namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// State of a task. The members and their numbers are those of the webhook model's task status
/// (part 274), so both sides read the same numbers.
/// </summary>
public enum TaskStatus
{
    Unassigned = 0,

    Pending = 1,

    Completed = 2
}
