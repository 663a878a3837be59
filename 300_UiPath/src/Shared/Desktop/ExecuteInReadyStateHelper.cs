/*
 * Runs an action once a readiness check passes, retrying on certain transient HRESULT errors until
 * a timeout expires. When it gives up, it throws an exception built by the caller.
 * ExecuteInReadyState makes one immediate attempt and then loops with sleeps, calling
 * TryExecuteAction each time. That helper returns false for "try again" and rethrows any error it
 * will not retry. With retryForAllErrors set, every error is retried, distinct HRESULTs are
 * collected for the final message, and the wait between attempts grows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UiPath.Shared.Desktop
{
    internal static class ExecuteInReadyStateHelper
    {
        /// <summary>
        /// Five minutes.
        /// </summary>
        public const int DefaultReadyStateTimeoutMilliseconds = 300000;
        public const int BasicOperationReadyStateTimeout = 60000;

        public static void ExecuteInReadyState<TException>(Func<bool> isReady, Action actionToExecuteWhenReady, Func<string, TException> createException, long timeoutMilliseconds = DefaultReadyStateTimeoutMilliseconds, bool retryForAllErrors = false)
            where TException : Exception
        {
            // Shared by every attempt, so the final message lists each distinct HRESULT once.
            var hresults = new List<int>();
            if (TryExecuteAction<TException>(isReady, actionToExecuteWhenReady, retryForAllErrors, hresults))
                return;

            // The first attempt runs before the stopwatch starts, so its duration does not count
            // against the timeout.
            var stopwatch = new Stopwatch();
            // With retryForAllErrors set this backs off: 100 ms during the first 3 s, 500 ms until
            // 10 s, then 1000 ms; at 4 s elapsed it sleeps 500 ms.
            int GetWaitIntervalInMs()
            {
                if (!retryForAllErrors)
                    return 100;

                if (stopwatch.ElapsedMilliseconds < 3000)
                    return 100;
                if (stopwatch.ElapsedMilliseconds < 10000)
                    return 500;
                return 1000;
            }

            // Gives null when not retrying all errors; otherwise, for example, codes {-1} give
            // "0xFFFFFFFF".
            string GetHResults()
            {
                if (!retryForAllErrors)
                    return null;
                return string.Join(",", hresults.Select(x => "0x"+x.ToString("X")));
            }

            stopwatch.Start();
            // Elapsed time is checked only before sleeping, so the timeout can be overshot by one
            // sleep plus one attempt. A timeout of zero or less throws after the single first
            // attempt.
            while (stopwatch.ElapsedMilliseconds < timeoutMilliseconds)
            {
                Thread.Sleep(GetWaitIntervalInMs());
                if (TryExecuteAction<TException>(isReady, actionToExecuteWhenReady, retryForAllErrors, hresults))
                    return;
            }

            throw createException(GetHResults());
        }

        /// <summary>
        /// Exceptions from isReady are classified the same way as those from the action.
        /// </summary>
        private static bool TryExecuteAction<TException>(Func<bool> isReady, Action actionToExecuteWhenReady, bool retryForAllErrors, IList<int> hresults) where TException : Exception
        {
            try
            {
                if (!isReady())
                {
                    return false;
                }

                actionToExecuteWhenReady();

                return true;
            }
            catch (Exception exception)
            {
                // When the caught exception is a TException wrapping another, the inner one's
                // HRESULT is used.
                var e = (exception as TException)?.InnerException ?? exception;
                var hresult = e.HResult;
                if (retryForAllErrors)
                {
                    if (!hresults.Contains(hresult))
                        hresults.Add(e.HResult);
                    return false;
                }
                // HRESULTs can be added here based on requirements
                // 0x800AC472   Application busy
                if (hresult == -2146777998)
                {
                    return false;
                }

                // 0x80010001   Call rejected by callee
                if (hresult == -2147418111)
                {
                    return false;
                }

                // 0x8001010A   Server busy, retry later
                if (hresult == -2147417846)
                {
                    return false;
                }

                // Rethrows with the original stack trace.
                throw;
            }
        }
    }
}
