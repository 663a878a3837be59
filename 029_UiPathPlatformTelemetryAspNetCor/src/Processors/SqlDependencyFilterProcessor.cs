using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.Options;
using UiPath.Platform.Telemetry.AppInsights.TelemetryProcessors;
using UiPath.Platform.Telemetry.AspNetCore.Options;

namespace UiPath.Platform.Telemetry.AspNetCore.Processors;

/// <summary>
/// The SQL dependency filter of the processor chain, over part 156's SQL processor; when the
/// options are not enabled every item goes on.
/// </summary>
public sealed class SqlDependencyFilterProcessor : ITelemetryProcessor
{
    private readonly ITelemetryProcessor _processor;

    public SqlDependencyFilterProcessor(ITelemetryProcessor next, IOptions<SqlDependencyFilterOptions> options)
    {
        _processor = options.Value.Enabled ? new SqlDependencyTelemetryProcessor(next, options.Value) : next;
    }

    public void Process(ITelemetry item) => _processor?.Process(item);
}
