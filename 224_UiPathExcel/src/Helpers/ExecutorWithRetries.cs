using System;
using System.Diagnostics;
using System.Threading;
using UiPath.Excel.Properties;

namespace UiPath.Excel.Helpers
{
    /// <summary>
    /// Polls a condition until it succeeds, the token is cancelled, or time runs out.
    /// </summary>
    internal static class ExecutorWithRetries
    {
        /// <summary>
        /// Performs a Retry-Mechanism function.
        /// </summary>
        /// <param name="tryExecute">Function to try, must return true/false</param>
        /// <param name="delayBetweenRetries">How long to wait between retry-attempts.</param>
        /// <param name="timeOutInMilliseconds">When to quit if unsuccessful.</param>
        /// <param name="token">Cancellation token.</param>
        /// <param name="onFail">Action to call en case the operation times out.</param>
        public static void Execute(
            Func<bool> tryExecute, 
            int delayBetweenRetries, long timeOutInMilliseconds, 
            CancellationToken token, Action onFail = null)
        {

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            // A timeout of 0 or less skips every attempt and goes straight to onFail and the
            // exception.
            while (stopwatch.ElapsedMilliseconds < timeOutInMilliseconds)
            {
                if (token.IsCancellationRequested)
                    token.ThrowIfCancellationRequested();

                if (tryExecute()) return;

                // The sleep runs after a failed attempt even if the deadline has passed, so the
                // total wait can exceed the timeout by up to one delay.
                Thread.Sleep(delayBetweenRetries);
            }

            // onFail runs before the timeout exception is thrown.
            onFail?.Invoke();
            throw new ExcelException(UiPath_Excel.RetryOperation_TimedOut);
        }
    }
}
