/*
 * A disposable queue contract with a count, a disposed flag, cancellable try-enqueue and
 * try-dequeue, ToArray and Complete.
 */
using System;
using System.Threading;

namespace UiPath.Scheduler.Core;

public interface IProducerConsumerQueue<T> : IDisposable
{
    public int Count { get; }

    public bool IsDisposed { get; }

    bool TryEnqueue(T task, CancellationToken ct = default);

    bool TryDequeue(out T task, CancellationToken ct = default);

    T[] ToArray();

    void Complete();
}
