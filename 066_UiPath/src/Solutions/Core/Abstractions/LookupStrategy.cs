/*
 * Lookup strategies stored as JSON strings; None is the default value.
 */
using System.Text.Json.Serialization;

namespace UiPath.Solutions.Core.Abstractions;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum LookupStrategy
{
    None,
    CurrentSolutionFolder,
    Solution,
    Target,
    SolutionAndTarget
}
