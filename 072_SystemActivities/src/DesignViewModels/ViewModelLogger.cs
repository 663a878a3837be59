/*
 * Gates tracing on the shared "ViewModels" TraceSource: Info and Error hand out a cached
 * EventWriter only when the switch allows that level, and null otherwise.
 */
using System.Diagnostics;

namespace System.Activities.DesignViewModels
{
    public static class ViewModelLogger
    {
        /// <summary>
        /// TraceSourceName is a const, so using it here before its declaration still yields its
        /// value.
        /// </summary>
        public static readonly TraceSource TraceSource = new (TraceSourceName);
        internal const string TraceSourceName = "ViewModels";
        private static readonly EventWriter StaticInfo = new (TraceEventType.Information);
        private static readonly EventWriter StaticError = new (TraceEventType.Error);

        /// <summary>
        /// The switch is checked on each access, so a level change takes effect immediately.
        /// </summary>
        internal static EventWriter? Info => TraceSource.Switch.ShouldTrace(TraceEventType.Information) ? StaticInfo : default;
        internal static EventWriter? Error => TraceSource.Switch.ShouldTrace(TraceEventType.Error) ? StaticError : default;

        internal static void WriteLine(this EventWriter? writer, string message)
        {
        }

        private interface IEventWriter
        {
            void WriteEvent(string message);
        }

        internal class EventWriter : IEventWriter
        {
            readonly TraceEventType _eventType;
            public EventWriter(TraceEventType eventType) => _eventType = eventType;
            /// <summary>
            /// Reachable only through the private IEventWriter interface; the event id passed is 0.
            /// </summary>
            void IEventWriter.WriteEvent(string message) => TraceSource.TraceEvent(_eventType, default, message);
        }
    }
}
