/*
 * Replacement match rules stored as JSON strings; None is the default.
 */
using System.Text.Json.Serialization;

namespace UiPath.Solutions.Core.Abstractions;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ReplaceOption
{
    None,
    SameName,
    SameNameAndType,
    Any,
    SameType
}
