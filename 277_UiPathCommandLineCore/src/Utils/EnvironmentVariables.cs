/*
 * Holds the environment variable name for the telemetry-enabled setting.
 */
namespace UiPath.CommandLine.Core.Utils;

internal static class EnvironmentVariables
{
    public const string TelemetryIsEnabled = "UIPATH_EXTENSIONS_CLI_TELEMETRY_ENABLED";
}
