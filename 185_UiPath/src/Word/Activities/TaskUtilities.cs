using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Word.Activities
{
    /// <summary>
    /// Starts an activity's work on the thread pool, whatever scheduler the workflow thread has.
    /// </summary>
    internal static class TaskUtilities
    {
        public static Task<T> StartNew<T>(Func<T> work)
            => Task.Factory.StartNew(work, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
    }
}
