/*
 * Hand-off between event producers and the sending worker. Append returns a bool telling whether
 * the event was taken in, and Take yields the next event. MaxBufferSize, Count and
 * DroppedEventsCount expose the buffer's capacity, current size and drops.
 */
using System.Threading;

using UiPath.WebhookService.Domain;

namespace UiPath.WebhookService.ExecutionPipeline.Interfaces
{
	public interface IWebhookEventBuffer
	{
		int MaxBufferSize { get; }

		int Count { get; }

		long DroppedEventsCount { get; }

		/// <summary>
		/// Called by external source to insert payload that will be processed by webhook sender.
		/// </summary>
		bool Append(IEvent eventData, CancellationToken cancellationToken = default);

		/// <summary>
		/// Called by worker that processes all events enqueued.
		/// </summary>
		IEvent Take(CancellationToken cancellationToken = default);
	}
}
