namespace UiPath.Shared.Threading
{
    internal static class TaskExtensions
    {
        /// <summary>
        /// Traces the task's failure, if any, without waiting for it.
        /// </summary>
        public static Task TraceError(this Task task, string label = null) => ExceptionMethods.TraceError(task, label);

        /// <summary>
        /// Waits for the task at most the given time; past it a TimeoutException is thrown and the
        /// task goes on by itself.
        /// </summary>
        public static async Task WithTimeout(this Task task, TimeSpan timeout)
        {
            if (await Task.WhenAny(task, Task.Delay(timeout)) != task)
            {
                throw new TimeoutException($"The operation did not end within {timeout}.");
            }

            await task;
        }
    }
}
