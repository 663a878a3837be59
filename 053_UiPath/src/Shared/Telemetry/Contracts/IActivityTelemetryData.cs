/*
 * Telemetry data for an activity. Newtonsoft's JsonIgnore drops package and version when
 * serializing, so only ActivityType is written out.
 */
using Newtonsoft.Json;

namespace UiPath.Shared.Telemetry.Contracts
{
    internal interface IActivityTelemetryData
    {
        string ActivityType { get; }

        [JsonIgnore]
        string ActivityPackage { get; }

        [JsonIgnore]
        string ActivityPackageVersion { get; }
    }
}
