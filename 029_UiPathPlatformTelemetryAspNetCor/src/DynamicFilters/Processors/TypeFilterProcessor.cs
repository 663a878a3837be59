using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.Options;
using UiPath.Platform.Telemetry.AppInsights;
using UiPath.Platform.Telemetry.AspNetCore.DynamicFilters.Options;

namespace UiPath.Platform.Telemetry.AspNetCore.DynamicFilters.Processors;

/// <summary>
/// The type filter of the processor chain, over part 156's type filter; when the options are not
/// enabled, or name no type, every item goes on.
/// </summary>
public sealed class TypeFilterProcessor : ITelemetryProcessor
{
    private readonly ITelemetryProcessor _processor;

    public TypeFilterProcessor(ITelemetryProcessor next, IOptions<TypeFilterOptions> options)
    {
        _processor = options.Value.Enabled && !string.IsNullOrEmpty(options.Value.FilteredTypes)
            ? new TypeFilterTelemetryProcessor(next, options.Value.FilteredTypes)
            : next;
    }

    public void Process(ITelemetry item) => _processor?.Process(item);
}
