/*
 * Supplies Application Insights with a TraceMessageFilter that wraps the next telemetry processor
 * in the chain.
 */
using Microsoft.ApplicationInsights.AspNetCore;
using Microsoft.ApplicationInsights.Extensibility;

namespace UiPath.IdentityServer.Application.Telemetry
{
    public class TraceMessageFilterFactory : ITelemetryProcessorFactory
    {
        public ITelemetryProcessor Create(ITelemetryProcessor nextProcessor)
        {
            return new TraceMessageFilter(nextProcessor);
        }
    }
}
