/*
 * Queue and queue item event payloads on three bases: queue-level events carry a list of queues,
 * batch item events carry one queue plus its items, and single item events carry one item with its
 * queue. Only the two item bases derive EventSourceId, both as a queue id.
 */
using System.Collections.Generic;

namespace UiPath.WebhookService.Model
{
	/// <summary>
	/// Queue created, updated and deleted events inherit the null EventSourceId.
	/// </summary>
	public abstract class BaseQueueEventDto : EventDto
	{
		public IEnumerable<WebhookQueueDefinitionDto> Queues { get; set; }
	}

	[WebhookEvent(WebhookEvents.QueueCreated)]
	public class QueueCreatedEventDto : BaseQueueEventDto
	{
		public override string Type => WebhookEvents.QueueCreated;
	}

	[WebhookEvent(WebhookEvents.QueueDeleted)]
	public class QueueDeletedEventDto : BaseQueueEventDto
	{
		public override string Type => WebhookEvents.QueueDeleted;
	}

	public abstract class BaseQueueItemBatchEventDto : EventDto
	{
		public WebhookQueueDefinitionDto Queue { get; set; }

		public IEnumerable<WebhookQueueItemDto> QueueItems { get; set; }

		/// <summary>
		/// Example: Queue.Id 12 gives 12; without Queue the result is null even when QueueItems is
		/// filled.
		/// </summary>
		public override long? EventSourceId => Queue?.Id;
	}

	public abstract class BaseQueueItemEventDto : EventDto
	{
		public WebhookQueueItemDto QueueItem { get; set; }

		public WebhookQueueDefinitionDto Queue { get; set; }

		/// <summary>
		/// Taken from the item's QueueDefinitionId, so a null Queue does not matter; only a null
		/// QueueItem yields null.
		/// </summary>
		public override long? EventSourceId => QueueItem?.QueueDefinitionId;
	}

	[WebhookEvent(WebhookEvents.QueueItemAdded)]
	public sealed class QueueItemAddedEventDto : BaseQueueItemBatchEventDto
	{
		public override string Type => WebhookEvents.QueueItemAdded;
	}

	[WebhookEvent(WebhookEvents.QueueItemTxCompleted)]
	public sealed class QueueItemCompletedEventDto : BaseQueueItemEventDto
	{
		public override string Type => WebhookEvents.QueueItemTxCompleted;
	}

	[WebhookEvent(WebhookEvents.QueueItemTxFailed)]
	public sealed class QueueItemFailedEventDto : BaseQueueItemEventDto
	{
		public override string Type => WebhookEvents.QueueItemTxFailed;
	}

	/// <summary>
	/// Abandoned items arrive as a batch, unlike the other transaction events.
	/// </summary>
	[WebhookEvent(WebhookEvents.QueueItemTxAbandoned)]
	public sealed class QueueItemsAbandonedEventDto : BaseQueueItemBatchEventDto
	{
		public override string Type => WebhookEvents.QueueItemTxAbandoned;
	}

	[WebhookEvent(WebhookEvents.QueueItemTxStarted)]
	public sealed class QueueItemStartedEventDto : BaseQueueItemEventDto
	{
		public override string Type => WebhookEvents.QueueItemTxStarted;
	}

	[WebhookEvent(WebhookEvents.QueueUpdated)]
	public class QueueUpdatedEventDto : BaseQueueEventDto
	{
		public override string Type => WebhookEvents.QueueUpdated;
	}
}
