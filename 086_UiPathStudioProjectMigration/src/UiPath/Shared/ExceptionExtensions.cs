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
}
