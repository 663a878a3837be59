/*
 * Telemetry payload contract; each payload exposes a settable Key.
 */
namespace UiPath.CommandLine.Core.Telemetry.Data;
public interface ITelemetryData
{
    string Key { get; set; }
}
