/*
 * Spec property categories stored by name; Undefined is the default.
 */
using System.Text.Json.Serialization;

namespace UiPath.Solutions.Core.Abstractions;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum SpecPropertyCategory
{
    Undefined,
    Basic,
    Advanced,
}
