using System;
using System.Diagnostics;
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
        /// Traces the fault of a task that runs unobserved; the returned task never faults.
        /// </summary>
        public static Task TraceError(this Task task, string label = null) =>
            task.ContinueWith(t => t.Exception.GetBaseException().Trace(label), TaskContinuationOptions.OnlyOnFaulted);
    }

    public static class StringMethods
    {
        public static bool EndsWithOrdinal(this string text, string value) => text.EndsWith(value, StringComparison.Ordinal);

        public static bool IsNullOrEmpty(this string text) => string.IsNullOrEmpty(text);

        public static bool IsNullOrWhiteSpace(this string text) => string.IsNullOrWhiteSpace(text);
    }
}
