/*
 * Where a command was started from; Cli is zero, the default.
 */
namespace UiPath.CommandLine.Core.Telemetry.Data.Enums;

public enum TelemetryOrigin
{ 
    Cli,
    Azure,
    Jenkins,
    ActivitiesPipelines,
    E2E,
}
