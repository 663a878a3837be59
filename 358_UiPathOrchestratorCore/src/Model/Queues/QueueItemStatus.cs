namespace UiPath.Orchestrator.Core.Model.Queues
{
    /// <summary>
    /// The processing status of a queue item, stored as its number.
    /// </summary>
    public enum QueueItemStatus
    {
        New = 0,
        InProgress = 1,
        Failed = 2,
        Successful = 3,
        Abandoned = 4,
        Retried = 5,
        Deleted = 6,
    }
}
