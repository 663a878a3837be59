namespace UiPath.Orchestrator.DataContracts.Queues;

/// <summary>
/// Priority of a queue item. The members are those of the queue item enums of part 452's server core.
/// </summary>
public enum Priority
{
    High,
    Normal,
    Low,
}
