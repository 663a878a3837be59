using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.Options;
using UiPath.Platform.Telemetry.AppInsights.TelemetryProcessors;
using UiPath.Platform.Telemetry.AspNetCore.Options;

namespace UiPath.Platform.Telemetry.AspNetCore.Processors;

/// <summary>
/// The request filter of the processor chain, over part 156's request processor; when the options
/// are not enabled every item goes on.
/// </summary>
public sealed class RequestFilterProcessor : ITelemetryProcessor
{
    private readonly ITelemetryProcessor _processor;

    public RequestFilterProcessor(ITelemetryProcessor next, IOptions<RequestFilterOptions> options)
    {
        _processor = options.Value.Enabled ? new RequestTelemetryProcessor(next, options.Value) : next;
    }

    public void Process(ITelemetry item) => _processor?.Process(item);
}
