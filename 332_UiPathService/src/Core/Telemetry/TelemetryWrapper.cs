/*
 * Wraps an arbitrary object as telemetry. GetPayload turns the object into a JObject, which fails
 * unless it serializes as a JSON object, and then adds Identity.
 */
using Newtonsoft.Json.Linq;

namespace UiPath.Service.Core.Telemetry;

public class TelemetryWrapper : RobotTelemetryBase
{
    private readonly object _data;

    public override object GetPayload()
    {
        var jobject = JObject.FromObject(_data);
        jobject.Add(nameof(Identity), JToken.FromObject(Identity));
        return jobject;
    }

    public TelemetryWrapper(object data)
    {
        _data = data;
    }
}
