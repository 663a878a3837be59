using System.Diagnostics;
using System.Threading.Tasks;

namespace UiPath.TorvaVio.Utils.Tasks
{
    /// <summary>
    /// A task's result with how long the task ran and the index its caller gave it, so results
    /// awaited together can be matched back to what started them.
    /// </summary>
    internal class TimeTaskResult<T>
    {
        public TimeTaskResult(T taskResult, long taskRunMilliseconds, int index)
        {
            TaskResult = taskResult;
            TaskRunMilliseconds = taskRunMilliseconds;
            Index = index;
        }

        public T TaskResult { get; }

        public long TaskRunMilliseconds { get; }

        public int Index { get; }
    }

    internal static class TaskStopwatchExtensions
    {
        /// <summary>
        /// Awaits the task and measures the time from this call until it completes; a faulted task
        /// rethrows its exception.
        /// </summary>
        public static async Task<TimeTaskResult<T>> RunWithStopwatch<T>(this Task<T> task, int index)
        {
            var stopwatch = Stopwatch.StartNew();
            var result = await task.ConfigureAwait(false);
            stopwatch.Stop();
            return new TimeTaskResult<T>(result, stopwatch.ElapsedMilliseconds, index);
        }
    }
}
