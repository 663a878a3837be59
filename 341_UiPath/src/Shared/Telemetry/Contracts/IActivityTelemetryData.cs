/*
 * Telemetry data that names an activity type; the package name and version are left out of
 * Json.NET serialization.
 */
using Newtonsoft.Json;

namespace UiPath.Shared.Telemetry.Contracts;

internal interface IActivityTelemetryData
{
    string ActivityType { get; }
    [JsonIgnore]
    string ActivityPackage { get; }

    [JsonIgnore]
    string ActivityPackageVersion { get; }
}
