/*
 * Gives the Serilog event log sink an id; every log event gets zero.
 */
using Serilog.Events;
using Serilog.Sinks.EventLog;

namespace UiPath.WebhookService.Domain.Telemetry
{
    public class WebhookEventIdProvider : IEventIdProvider
    {
        public ushort ComputeEventId(LogEvent logEvent)
        {
            return 0;
        }
    }
}
