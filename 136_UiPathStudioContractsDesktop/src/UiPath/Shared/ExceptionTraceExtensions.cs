using System;
using System.Diagnostics;

namespace UiPath.Shared
{
    public static class ExceptionTraceExtensions
    {
        /// <summary>Writes the message and the exception to the trace as a warning (something failed that the program goes on without).</summary>
        public static void TraceAsWarning(this Exception exception, string message)
        {
            Trace.TraceWarning($"{message}: {exception}");
        }
    }
}
