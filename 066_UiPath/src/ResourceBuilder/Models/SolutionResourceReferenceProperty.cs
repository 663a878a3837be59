/*
 * Reference property with a required name and key, an optional lookup strategy and raw JSON info,
 * visible only inside this assembly.
 */
using System.Text.Json;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Models;

internal class SolutionResourceReferenceProperty
{
    public required string Name { get; set; }

    public required string Key { get; set; }

    public LookupStrategy? LookupStrategy { get; set; }

    public JsonElement? Info { get; set; }
}
