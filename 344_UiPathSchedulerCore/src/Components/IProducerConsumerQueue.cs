/*
 * Disposable queue between producers and consumers, with Try operations that take cancellation
 * tokens, a Count, an array view and a Complete call.
 */
using System;
using System.Threading;

namespace UiPath.Scheduler.Core.Components
{
    public interface IProducerConsumerQueue<T> : IDisposable
    {
        int Count { get; }
        bool IsDisposed { get; }

        bool TryEnqueue(T task, CancellationToken ct = default);

        bool TryDequeue(out T task, CancellationToken ct = default);
        
        T[] ToArray();
        void Complete();
    }
}
