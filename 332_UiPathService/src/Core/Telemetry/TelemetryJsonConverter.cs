/*
 * Write-only Newtonsoft converter that serializes an IRobotTelemetry item as its TelemetryPayload
 * instead of its own members.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.Service.Core.Telemetry;

public sealed class TelemetryJsonConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        // Returns false, so the converter is not chosen from a serializer's converter list; it is
        // applied through the JsonConverter attribute on IRobotTelemetry.
        return false;
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        if (value is IRobotTelemetry telemetryData)
        {
            serializer.Serialize(writer, telemetryData.TelemetryPayload);
        }
        else
        {
            throw new ArgumentOutOfRangeException(nameof(value));
        }
    }
}
