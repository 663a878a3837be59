/*
 * Common command contract: Run returns an integer result, and GetTelemetryData builds telemetry
 * from the same options.
 */
using UiPath.CommandLine.Core.Arguments;
using UiPath.CommandLine.Core.Telemetry.Data;

namespace UiPath.CommandLine.Core.Services;

public interface IService
{
    Task<int> Run(IOptions options);
    ITelemetryData GetTelemetryData(IOptions options);
}
