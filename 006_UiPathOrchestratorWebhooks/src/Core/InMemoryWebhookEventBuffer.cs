using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UiPath.Orchestrator.Webhooks.Dto;

namespace UiPath.Orchestrator.Webhooks.Core
{
    /// <summary>
    /// In-memory bounded buffer implementation for webhook events.
    /// </summary>
    internal sealed class InMemoryWebhookEventBuffer : IWebhookEventBuffer
    {
        private readonly BlockingCollection<WebhookEventDto> _queue;
        private long _droppedMessages;

        /// <summary>
        /// Creates a new instance of <see cref="InMemoryWebhookEventBuffer"/>.
        /// </summary>
        public InMemoryWebhookEventBuffer(UiPathWebhooksConfig webhooksConfig)
        {
            if (webhooksConfig is null)
            {
                throw new ArgumentNullException(nameof(webhooksConfig));
            }

            // The capacity bounds the queue (zero leaves it unbounded); Append never waits for
            // free space.
            _queue = webhooksConfig.MaxQueueCapacity > 0
                ? new BlockingCollection<WebhookEventDto>(webhooksConfig.MaxQueueCapacity)
                : new BlockingCollection<WebhookEventDto>();
        }

        /// <inheritdoc/>
        public int MaxBufferSize => _queue.BoundedCapacity;

        /// <inheritdoc/>
        public int Count => _queue.Count;

        /// <inheritdoc/>
        public long DroppedEventsCount => Interlocked.Read(ref _droppedMessages);

        /// <inheritdoc/>
        public bool Append(WebhookEventDto eventData, CancellationToken cancellationToken = default)
        {
            // Fast path after Dispose; the catch below covers a CompleteAdding that races past
            // this check.
            if (_queue.IsAddingCompleted)
            {
                return false;
            }

            try
            {
                // Bounded queue: either add the event up to limit, or the new event is dropped
                // See: https://learn.microsoft.com/en-us/dotnet/standard/collections/thread-safe/blockingcollection-overview#limiting-blockingcollection-capacity
                if (_queue.TryAdd(eventData, 0, cancellationToken))
                {
                    return true;
                }
            }
            /*
            * When CompleteAdding is invoked from another thread, this
            * thread may have already accessed the IsAddingCompleted check above.
            * (maybe process is shutting down): drop the event.
            */
            catch (InvalidOperationException) when (_queue.IsAddingCompleted)
            {
            }

            // Reached for a full queue or for adding completed during the call; both count as a
            // drop.
            Interlocked.Increment(ref _droppedMessages);
            return false;
        }

        /// <inheritdoc/>
        public WebhookEventDto Take(CancellationToken cancellationToken = default)
        {
            /*
             * When called from background worker loop, we want to let it get a OperationCanceledException,
             * not just a null result.
             */
            return _queue.Take(cancellationToken);
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            try
            {
                // Completing adding first makes concurrent Append calls return false instead of
                // adding to a disposed queue.
                _queue.CompleteAdding();
            }
            finally
            {
                _queue.Dispose();
            }
        }
    }
}
