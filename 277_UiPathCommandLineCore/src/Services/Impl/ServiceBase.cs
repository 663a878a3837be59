/*
 * Adapts typed services to the untyped interface: the public Run and GetTelemetryData cast
 * IOptions to T, so passing another options type throws InvalidCastException.
 */
#nullable enable
using UiPath.CommandLine.Core.Arguments;
using UiPath.CommandLine.Core.Telemetry.Data;

namespace UiPath.CommandLine.Core.Services.Impl;

public abstract class ServiceBase<T> : IService<T>
    where T : IOptions
{
    protected abstract Task<int> Run(T options);
    public Task<int> Run(IOptions options) => Run((T)options);

    protected virtual ITelemetryData GetTelemetryData(T options) => new TelemetryData("Cli." + GetType().Name);
    public ITelemetryData GetTelemetryData(IOptions options) => GetTelemetryData((T)options);
}
