/*
 * Serializable form of one mapping, keyed by element keys; Transformation, DateFormat and
 * IsDisabled are left out of the JSON while they hold null or false.
 */
using Newtonsoft.Json;

namespace UiPath.Semantic.Activities.Models;

internal class SchemaMatchingElementPersistence
{
    public string? TargetKey { get; init; }
    public string? SourceKey { get; init; }
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string? Transformation { get; init; }
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string? DateFormat { get; init; }
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public bool IsDisabled { get; init; }
}
