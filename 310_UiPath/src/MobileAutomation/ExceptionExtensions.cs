using System;
using System.Diagnostics;

namespace UiPath.MobileAutomation
{
    internal static class ExceptionExtensions
    {
        /// <summary>
        /// Writes the exception to the trace listeners with its event type.
        /// </summary>
        public static void Trace(this Exception exception, TraceEventType eventType)
        {
            System.Diagnostics.Trace.WriteLine($"{eventType}: {exception}");
        }
    }
}
