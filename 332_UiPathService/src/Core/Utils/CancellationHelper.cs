using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Service.Core.Utils
{
    /// <summary>
    /// Runs work under a token kept by key, so that another call can cancel it by its key.
    /// </summary>
    public class CancellationHelper<TKey>
    {
        private readonly ConcurrentDictionary<TKey, CancellationTokenSource> _sources = new ConcurrentDictionary<TKey, CancellationTokenSource>();

        public async Task<T> Invoke<T>(TKey key, Func<CancellationToken, Task<T>> work)
        {
            using var source = new CancellationTokenSource();
            _sources[key] = source;
            try
            {
                return await work(source.Token);
            }
            finally
            {
                _sources.TryRemove(key, out _);
            }
        }

        /// <summary>Cancels the work of the key; nothing runs under an unknown key.</summary>
        public void Cancel(TKey key)
        {
            if (_sources.TryGetValue(key, out var source))
                source.Cancel();
        }
    }

    public static class EnvironmentUtils
    {
        public static int CurrentProcessId { get; } = Environment.ProcessId;
    }

    public static class TaskWaitExtensions
    {
        /// <summary>
        /// Waits for the task at most the given time; the task goes on after that, and its failure
        /// within the time is thrown.
        /// </summary>
        public static async Task WithShortWait(this Task task, TimeSpan wait)
        {
            if (await Task.WhenAny(task, Task.Delay(wait)) == task)
                await task;
        }
    }
}
