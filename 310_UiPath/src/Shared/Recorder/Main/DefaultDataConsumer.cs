/*
 * Hands each item passed to Process to the ConsumerTask delegate until Dispose is called, after
 * which Process throws ObjectDisposedException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared.Recorder.Main.Contracts;

namespace UiPath.Shared.Recorder.Main
{
    internal class DefaultDataConsumer<T> : IDataConsumer<T>, IDisposable
    {
        private bool _isDisposed;

        public Func<T, CancellationToken, Task> ConsumerTask { get; set; }

        public void Process(T data)
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException(nameof(DefaultDataConsumer<T>));
            }

            // ConsumerTask must be assigned first. Its returned task is not awaited, and
            // CancellationToken.None means the work cannot be cancelled from here.
            ConsumerTask(data, CancellationToken.None);
        }

        public void Dispose()
        {
            _isDisposed = true;
        }
    }
}
