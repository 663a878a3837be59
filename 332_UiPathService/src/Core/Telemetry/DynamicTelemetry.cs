/*
 * Telemetry record built from a raw JSON string; GetPayload parses it again on each call and
 * appends the Identity block and the license type.
 */
using Newtonsoft.Json.Linq;

namespace UiPath.Service.Core.Telemetry;

public sealed class DynamicTelemetry : RobotTelemetryBase
{
    private string _jsonPayload { get; }
    private string _licenseType { get; }

    public DynamicTelemetry(string jsonPayload, string cloudUserId, string licenseType)
    {
        Identity.CloudUserId = cloudUserId;
        _jsonPayload = jsonPayload;
        _licenseType = licenseType;
    }

    public override object GetPayload()
    {
        var jobject = JObject.Parse(_jsonPayload);
        // JObject.Add throws if the parsed JSON already has a property with this name.
        jobject.Add(nameof(Identity), JToken.FromObject(Identity));
        jobject.Add("LicenseType", _licenseType);
        return jobject;
    }
}
