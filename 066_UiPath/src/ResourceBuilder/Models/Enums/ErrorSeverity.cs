using System.Text.Json.Serialization;

namespace UiPath.ResourceBuilder.Models.Enums;

/// <summary>
/// Serialized by name. Warning does not block an import, while Error marks a result that is most
/// probably unrecoverable.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ErrorSeverity
{
    /// <summary>
    /// Represents a warning condition that may not affect the import, and would probably be viable no matter the import process options chosen.
    /// </summary>
    Warning,

    /// <summary>
    /// Represents an error condition that directly affects the import result, and would be most probably unrecoverable.
    /// </summary>
    Error
}
