/*
 * Overwrite validation severities, serialized to JSON by name, not number.
 */
using System.Text.Json.Serialization;

namespace UiPath.ResourceBuilder.Handlers.Overwrites;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ValidationSeverity
{
    Critical,
    Warning
}
