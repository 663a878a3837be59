using System.Runtime.CompilerServices;

namespace UiPath.Shared
{
    internal static class TaskEx
    {
        /// <summary>
        /// Hands out the tasks in the order they complete, each already finished.
        /// </summary>
        public static async IAsyncEnumerable<Task<T>> Interleaved<T>(IEnumerable<Task<T>> tasks,
            [EnumeratorCancellation] CancellationToken ct = default)
        {
            var remaining = tasks.ToList();
            while (remaining.Count > 0)
            {
                var completed = await Task.WhenAny(remaining);
                remaining.Remove(completed);
                yield return completed;
            }
        }
    }
}
