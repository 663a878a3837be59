using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.Components
{
    /// <summary>
    /// A FIFO blocking queue whose Try methods return false instead of throwing when it is
    /// disposed, completed or cancelled.
    /// </summary>
    public class BlockingCollectionProducerConsumerQueue<T>
        : BlockingCollection<T>,
          IProducerConsumerQueue<T>
    {
        public BlockingCollectionProducerConsumerQueue()
            : base(new ConcurrentQueue<T>())
        {
        }

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Adds a new task/packet to the queue.
        /// </summary>
        /// <param name="task">Task to add.</param>
        /// <param name="ct">Cancellation token <see cref="CancellationToken"/>.</param>
        /// <returns><c>True</c> if a new task/packet was added; <c>False</c> otherwise.</returns>
        public bool TryEnqueue(T task, CancellationToken ct = default)
        {
            // These checks come first because BlockingCollection throws on add after
            // CompleteAdding or Dispose. A race can still let an add through between the check and
            // the call.
            if (IsDisposed || IsAddingCompleted || ct.IsCancellationRequested)
            {
                return false;
            }

            try
            {
                // A timeout of -1 waits without limit, so only cancellation stops a blocked add.
                return TryAdd(task, -1, ct);
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }

        /// <summary>
        /// Tries to return the next packet to be processed.
        /// </summary>
        /// <param name="task">Task retrieved from the queue.</param>
        /// <param name="ct">ct <see cref="CancellationToken"/>.</param>
        /// <returns><c>True</c> if next packet is successfully selected; <c>False</c> otherwise.</returns>
        public bool TryDequeue(out T task, CancellationToken ct = default)
        {
            // The out value is always assigned, so callers get default(T) on every false result.
            task = default(T);

            // IsCompleted becomes true only after adding is complete and the queue is empty, so
            // items already queued can still be taken.
            if (IsDisposed || IsCompleted || ct.IsCancellationRequested)
            {
                return false;
            }

            try
            {
                // Blocks until an item arrives, the queue completes, or ct is cancelled.
                return TryTake(out task, -1, ct);
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }

        /// <summary>
        /// Completes the queue for adding tasks. Can still process all the tasks added so far.
        /// </summary>
        public void Complete()
        {
            // Makes repeated calls, and calls after Dispose, do nothing, since CompleteAdding
            // throws after disposal.
            if (IsDisposed || IsAddingCompleted || IsCompleted)
            {
                return;
            }

            CompleteAdding();
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Set after base disposal so the Try methods stop using the disposed collection.
            IsDisposed = true;
        }

        T[] IProducerConsumerQueue<T>.ToArray() => ToArray();
    }
}
