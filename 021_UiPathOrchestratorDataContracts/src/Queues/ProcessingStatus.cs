namespace UiPath.Orchestrator.DataContracts.Queues;

/// <summary>
/// Processing status of a queue item. The members are those of the queue item enums of part 452's server core.
/// </summary>
public enum ProcessingStatus
{
    New,
    InProgress,
    Failed,
    Successful,
    Abandoned,
    Retried,
}
