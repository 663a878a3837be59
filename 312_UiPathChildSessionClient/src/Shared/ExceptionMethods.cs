using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Shared
{
    /// <summary>
    /// Traces exceptions and the faults of tasks that nobody awaits.
    /// </summary>
    public static class ExceptionMethods
    {
        public static void Trace(this Exception exception, string label = null) =>
            System.Diagnostics.Trace.TraceError(label == null ? exception.ToString() : label + ": " + exception);

        /// <summary>
        /// The innermost cause: the last inner exception of the chain, or the exception itself.
        /// </summary>
        /// <summary>Reports a state that should not happen, as an error trace.</summary>
        public static void Fail(string message) => System.Diagnostics.Trace.TraceError(message);

        public static Exception GetInnermostException(this Exception exception)
        {
            while (exception.InnerException != null)
                exception = exception.InnerException;
            return exception;
        }

        /// <summary>
        /// Runs the action, trying again after a pause while it throws, up to retryCount tries; the
        /// last failure is traced when traceFailure is set, and thrown when throwOnFailure is.
        /// </summary>
        public static void ExecuteWithRetry(Action action, int retryCount, int retryDelayMilliseconds, bool throwOnFailure = true, bool traceFailure = false)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    action();
                    return;
                }
                catch (Exception ex) when (attempt < retryCount)
                {
                    System.Diagnostics.Trace.TraceInformation($"Attempt {attempt} failed: {ex.Message}");
                }
                catch (Exception ex)
                {
                    if (traceFailure)
                        ex.Trace();
                    if (throwOnFailure)
                        throw;
                    return;
                }
                Thread.Sleep(retryDelayMilliseconds);
            }
        }

        /// <summary>
        /// Traces the fault of a task that runs unobserved; the returned task never faults.
        /// </summary>
        public static Task TraceError(this Task task, string label = null) =>
            task.ContinueWith(t => t.Exception.GetBaseException().Trace(label), TaskContinuationOptions.OnlyOnFaulted);
    }

    public static class StringMethods
    {
        public static bool EndsWithOrdinal(this string text, string value) => text.EndsWith(value, StringComparison.Ordinal);

        /// <summary>
        /// Whether the text holds the value, ignoring case (invariant culture).
        /// </summary>
        public static bool InvariantContains(this string text, string value) =>
            System.Globalization.CultureInfo.InvariantCulture.CompareInfo.IndexOf(text, value, System.Globalization.CompareOptions.IgnoreCase) >= 0;

        public static bool IsNullOrEmpty(this string text) => string.IsNullOrEmpty(text);

        public static bool IsNullOrWhiteSpace(this string text) => string.IsNullOrWhiteSpace(text);
    }
}
