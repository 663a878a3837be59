/*
 * Concrete queue item type that adds nothing to the shared base mapping.
 */
namespace UiPath.Orchestrator.Core.Model.Queues;

public class UiQueueItemView : UiQueueItemBase
{
}
