/*
 * Source kinds numbered 1 to 5 and written to JSON by name; the default value 0 names none of
 * them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

[JsonConverter(typeof(StringEnumConverter))]
public enum Source
{
    TestManager = 1,
    Orchestrator = 2,
    ThirdParty = 3,
    Studio = 4,
    Manual = 5
}
