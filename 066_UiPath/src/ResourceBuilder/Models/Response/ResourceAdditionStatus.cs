/*
 * Outcome of adding a resource, serialized to JSON by name.
 */
using System.Text.Json.Serialization;

namespace UiPath.ResourceBuilder.Models.Response;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ResourceAdditionStatus
{
    Added,
    Updated,
    Unchanged
}
