using System;

namespace UiPath.Shared
{
    internal static class ExceptionExtensions
    {
        /// <summary>
        /// Writes the exception to the trace listeners as an error.
        /// </summary>
        public static void Trace(this Exception exception)
        {
            System.Diagnostics.Trace.TraceError(exception.ToString());
        }
    }

    internal static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string text) => string.IsNullOrEmpty(text);
    }
}
