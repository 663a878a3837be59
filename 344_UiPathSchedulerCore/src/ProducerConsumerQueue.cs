/*
 * Wraps a BlockingCollection over a FIFO ConcurrentQueue with non-throwing enqueue and dequeue.
 * Both return false when the queue is disposed or closed, or the token is canceled; otherwise they
 * wait without a timeout. Complete closes the queue to producers, while consumers may still drain
 * the remaining items.
 */
using UiPath.Scheduler.Core.Components;
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UiPath.Scheduler.Core
{
    /// <inheritdoc />
    public class ProducerConsumerQueue<T> : BlockingCollection<T>, IProducerConsumerQueue<T>
    {
        public ProducerConsumerQueue() : base(new ConcurrentQueue<T>())
        {
        }

        public bool IsDisposed { get; private set; }

        public bool TryEnqueue(T task, CancellationToken ct = default)
        {
            if (IsDisposed || IsAddingCompleted || ct.IsCancellationRequested)
                return false;

            try
            {
                // The timeout of -1 means waiting indefinitely, but the base collection is
                // unbounded, so adding does not wait for space.
                return TryAdd(task, -1, ct);
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }

        public bool TryDequeue(out T task, CancellationToken ct = default)
        {
            task = default;

            if (IsDisposed || IsCompleted || ct.IsCancellationRequested)
                return false;

            try
            {
                // Waits until an item arrives, or returns false once adding is completed and the
                // queue is empty.
                return TryTake(out task, -1, ct);
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }

        public void Complete()
        {
            if (IsDisposed || IsAddingCompleted || IsCompleted)
                return;

            CompleteAdding();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Recorded because the guards above check it before touching the disposed collection.
            IsDisposed = true;
        }

        T[] IProducerConsumerQueue<T>.ToArray()
        {
            return ToArray();
        }
    }
}
