/*
 * Declares the settings shared by command options: telemetry origin, version and opt-out, trace
 * level, extension and pipeline identifiers, the get-flow value and a capture-to-JSON file
 * setting.
 */
using UiPath.CommandLine.Core.Telemetry.Data.Enums;
using UiPath.CommandLine.Core.Trace;

namespace UiPath.CommandLine.Core.Arguments;

public interface IOptions
{
    TelemetryOrigin TelemetryOrigin { get; set; }
    string TelemetryOriginVersion { get; set; }
    bool DisableTelemetry { get; set; }
    TracingLevel TraceLevel { get; set; }
    string ExtensionClientOrganizationId { get; set; }
    string ExtensionClientProjectId { get; set; }
    string PipelineCorrelationId { get; set; }
    string CliGetFlow { get; set; }
    string CaptureCommandToJsonFile { get; set; }
}
