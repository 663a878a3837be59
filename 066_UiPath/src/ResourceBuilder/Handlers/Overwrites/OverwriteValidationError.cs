/*
 * Describes one overwrite validation problem, with its severity serialized to JSON as text.
 */
using System.Text.Json.Serialization;

namespace UiPath.ResourceBuilder.Handlers.Overwrites;

public class OverwriteValidationError
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public ValidationSeverity Severity { get; set; }

    public required string Message { get; set; }
}
