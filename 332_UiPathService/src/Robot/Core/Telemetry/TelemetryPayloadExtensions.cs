using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Service.Core.Telemetry;

namespace UiPath.Robot.Core.Telemetry;

/// <summary>
/// Turns telemetry payloads into activity tags: a named payload is one tag holding its JSON; any
/// other object gives a tag per property. The identity is one tag, "Identity", holding its JSON.
/// </summary>
public static class TelemetryPayloadExtensions
{
    public const string IdentityTag = "Identity";

    public static List<KeyValuePair<string, object>> PayloadsToTags(this IEnumerable<object> payloads)
    {
        var tags = new List<KeyValuePair<string, object>>();
        foreach (var payload in payloads ?? new object[0])
        {
            switch (payload)
            {
                case null:
                    break;
                case TelemetryPayload named:
                    tags.Add(new(named.Name, JsonConvert.SerializeObject(named.Payload)));
                    break;
                default:
                    foreach (var property in JObject.FromObject(payload).Properties())
                    {
                        tags.Add(new(property.Name, property.Value is JValue value ? value.Value : property.Value.ToString(Formatting.None)));
                    }
                    break;
            }
        }
        return tags;
    }

    public static void SetIdentityPayload(this List<KeyValuePair<string, object>> tags, TelemetryIdentity identity)
    {
        tags.RemoveAll(tag => tag.Key == IdentityTag);
        tags.Add(new(IdentityTag, JsonConvert.SerializeObject(identity)));
    }

    public static void SetIdentityPayload(this Activity activity, TelemetryIdentity identity)
    {
        activity.SetTag(IdentityTag, JsonConvert.SerializeObject(identity));
    }

    /// <summary>
    /// The payloads are read when this is called, before the activity starts.
    /// </summary>
    public static void AddLazyPayloads(this Activity activity, IEnumerable<object> payloads)
    {
        foreach (var tag in payloads.PayloadsToTags())
        {
            activity.SetTag(tag.Key, tag.Value);
        }
    }
}
