/*
 * Writes business trace events to the console in colour, using BusinessTraceLevel as the threshold
 * passed to the base class. Events with id 1, the InlineTrace id used by TraceSourceExtensions,
 * are written with Write so no line break follows. All other ids go to the base TraceEvent.
 */
using System.Diagnostics;
using System.Globalization;
using UiPath.CommandLine.Core.Trace;

namespace UiPath.CommandLine.Core.TraceListeners;

public class BusinessTraceListener : ColorConsoleTraceListenerBase
{
    public BusinessTraceListener(ITraceConfiguration traceConfiguration) : base(traceConfiguration.BusinessTraceLevel)
    { }

    public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
    {
        // Trace inline that doesn't create a new line
        if (id == 1)
        {
            // The inline path skips base.TraceEvent, so it checks the Filter here and returns for
            // events below the threshold.
            if (Filter != null && !Filter.ShouldTrace(eventCache, source, eventType, id, format, args, null, null))
                return;

            // When args is null, the format is written unformatted.
            if(args != null)
                TraceWithColor(eventType, () => Write(string.Format(CultureInfo.InvariantCulture, format, args)));
            else
            {
                TraceWithColor(eventType, () => Write(format));
            }
        }
        else
        {
            base.TraceEvent(eventCache, source, eventType, id, format, args);
        }
    }
}
