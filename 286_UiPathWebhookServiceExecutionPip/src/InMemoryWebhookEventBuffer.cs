/*
 * Bounded in-memory event queue: Append never waits and counts rejected events as dropped, Take
 * blocks until an event arrives or the token is cancelled, and Dispose stops further adds and
 * records how many events were left.
 */
using Microsoft.Extensions.Options;
using System;
using System.Collections.Concurrent;
using System.Threading;
using UiPath.WebhookService.Domain;
using UiPath.WebhookService.ExecutionPipeline.Interfaces;

namespace UiPath.WebhookService.ExecutionPipeline
{
	public sealed class InMemoryWebhookEventBuffer : IWebhookEventBuffer, IDisposable
	{
		private readonly BlockingCollection<IEvent> _queue;

		private long _droppedMessages = 0;
		private int _remainingMessages = 0;

		private bool _disposed = false;

		private WebhookServiceConfig _cfg { get; }

		public InMemoryWebhookEventBuffer(IOptions<WebhookServiceConfig> settings)
		{
			_cfg = settings?.Value ?? throw new ArgumentNullException(nameof(settings));
			_queue = new BlockingCollection<IEvent>(_cfg.MaxQueueCapacity);
		}

		/// <summary>
		/// After disposal the queue can no longer be read, so capacity reports 0 and Count reports
		/// the snapshot taken in Dispose.
		/// </summary>
		public int MaxBufferSize => !_disposed ? _queue.BoundedCapacity : 0;

		public int Count => !_disposed ? _queue.Count : _remainingMessages;

		public long DroppedEventsCount => Interlocked.Read(ref _droppedMessages);

		public bool Append(IEvent eventData, CancellationToken cancellationToken = default)
		{
			// Once adding is completed the event is rejected without counting it as dropped.
			if (_queue.IsAddingCompleted)
				return false;

			try
			{
				// Not ThrowIfCancellationRequested and not OperationCancelledException: Buffer queue capacity vs request timeout
				if (_queue.TryAdd(eventData, 0, cancellationToken))
					return true;
			}
			catch (InvalidOperationException) when (_queue.IsAddingCompleted)
			{
				// Possible race condition between the first and the second block
			}

			// Future warning, the counter is expected to eventually overflow
			Interlocked.Increment(ref _droppedMessages);
			// Reached when the queue is full (the timeout is zero) or adding completed between the
			// check and the add; both cases count as a drop.
			return false;
		}

		public IEvent Take(CancellationToken cancellationToken = default)
		{
			return _queue.Take(cancellationToken);
		}

		public void Dispose()
		{
			_disposed = true;

			try
			{
				_remainingMessages = _queue.Count;
				_queue.CompleteAdding();
			}
			finally
			{
				_queue.Dispose();
			}
		}
	}
}
