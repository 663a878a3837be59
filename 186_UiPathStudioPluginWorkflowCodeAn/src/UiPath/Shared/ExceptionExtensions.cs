using System;

namespace UiPath.Shared
{
    internal static class ExceptionExtensions
    {
        /// <summary>
        /// Writes the exception to the trace listeners as an error, after the label when one is given.
        /// </summary>
        public static void Trace(this Exception exception, string label = null)
        {
            System.Diagnostics.Trace.TraceError(label == null ? exception.ToString() : label + ": " + exception);
        }
    }
}
