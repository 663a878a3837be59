namespace UiPath.Orchestrator.DataContracts.Queues;

/// <summary>
/// Review status of a failed queue item. The members are those of the queue item enums of part 452's server core.
/// </summary>
public enum ReviewStatus
{
    None = 0,
    InReview,
    Verified,
    Retried,
}
