/*
 * Sent as the names Passed or Failed; zero has no name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.TestManagementHub.Studio.Abstractions.Enums;

[JsonConverter(typeof(StringEnumConverter))]
public enum ExecutionResult
{
    Passed = 1,
    Failed = 2
}
