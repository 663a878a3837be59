/*
 * Enum values are read and written in JSON as their member names, not numbers.
 */
using System.Text.Json.Serialization;

namespace UiPath.ResourceBuilder.Clients.ResourceCatalog.Models;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum RcsFolderType
{
    Standard,
    Personal,
    Virtual,
    Solution,
    DebugSolution,
    None
}
