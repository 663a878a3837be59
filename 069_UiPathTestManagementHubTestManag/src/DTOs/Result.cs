/*
 * Result values serialize to JSON by name, such as "Passed", rather than by number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

[JsonConverter(typeof(StringEnumConverter))]
public enum Result
{
    None = 0,
    Passed = 1,
    Failed = 2
}
