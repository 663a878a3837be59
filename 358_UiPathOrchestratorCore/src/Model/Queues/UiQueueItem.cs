namespace UiPath.Orchestrator.Core.Model.Queues;

/// <summary>
/// An item of a queue.
/// </summary>
public class UiQueueItem : UiQueueItemBase
{
}
