/*
 * Runs an async callback only for the latest call in a burst. Each NextAsync cancels the pending
 * one, waits the set delay, and invokes the callback only if no newer call arrived in the
 * meantime.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.ClipboardAI.Services
{
    internal class DebounceOperation<T>
    {
        private readonly Func<T, CancellationToken, Task> _func;
        private readonly int _timeInMs;
        /// <summary>
        /// Replaced on every call. Its token is also passed to the callback, so a newer call can
        /// cancel a run already in progress.
        /// </summary>
        private CancellationTokenSource _cancelTokenSource;

        public DebounceOperation(Func<T, CancellationToken, Task> func, int timeInMs)
        {
            _func = func;
            _timeInMs = timeInMs;
        }

        public async Task NextAsync(T param, bool executeImmediately = false)
        {
            // Must run first: it creates the token source, which is null before the first call.
            Cancel();

            var cancellationToken = _cancelTokenSource.Token;

            // E.g. with 300 ms and calls at 0 and 100 ms, the first returns at 100 ms without
            // running and the second runs at about 400 ms.
            if (!executeImmediately && !await DelaySafeAsync(cancellationToken))
            {
                return;
            }

            await _func(param, cancellationToken);
        }

        public void Cancel()
        {
            _cancelTokenSource?.Cancel();
            _cancelTokenSource = new CancellationTokenSource();
        }

        private async Task<bool> DelaySafeAsync(CancellationToken cancellationToken)
        {
            try
            {
                await Task.Delay(_timeInMs, cancellationToken);
            }
            catch (TaskCanceledException)
            {
                return false;
            }

            return true;
        }
    }
}
