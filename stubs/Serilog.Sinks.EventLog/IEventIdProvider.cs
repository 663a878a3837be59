// Stand-in for the Serilog Windows event-log sink (not served here): the contract by which the sink asks
// for the event id of each log entry it writes.
using Serilog.Events;

namespace Serilog.Sinks.EventLog
{
    public interface IEventIdProvider
    {
        ushort ComputeEventId(LogEvent logEvent);
    }
}
