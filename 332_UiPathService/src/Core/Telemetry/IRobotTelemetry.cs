/*
 * Telemetry items whose JSON form is their TelemetryPayload, written by TelemetryJsonConverter.
 */
using Newtonsoft.Json;

namespace UiPath.Service.Core.Telemetry;

[JsonConverter(typeof(TelemetryJsonConverter))]
public interface IRobotTelemetry
{
    object TelemetryPayload { get; }
}
