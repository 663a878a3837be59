namespace UiPath.Shared.Threading
{
    public static class TaskExtensions
    {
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
