using Newtonsoft.Json;

namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// Request payload for schema matching, serialized with snake_case JSON names.
/// </summary>
internal class MatchSchemaEntry
{
    [JsonProperty("source")]
    public SchemaData[] Source { get; set; }

    [JsonProperty("target")]
    public SchemaData[] Target { get; set; }

    [JsonProperty("user_mappings")]
    public SourceTargetMapping[] Mappings { get; set; } = Array.Empty<SourceTargetMapping>();

    [JsonProperty("target_doctype")]
    public string TargetDocType { get; set; } = string.Empty;

    /// <summary>
    /// Null in, null out.
    /// </summary>
    public static MatchSchemaEntry From(SchemaMatching matching)
    {
        if (matching == null)
        {
            return null;
        }

        return new MatchSchemaEntry
        {
             Source = matching.SourceSchema.Elements.Select(e => new SchemaData(e.Key)).ToArray(),
             Target = matching.TargetSchema.Elements.Select(e => new SchemaData(e.Key)).ToArray(),
             Mappings = matching.Mappings.Select(m => new SourceTargetMapping
             {
                 Source = m.SourceKey,
                 Transformation = matching.SourceSchema.Elements.FirstOrDefault(s => s.Key.Equals(m.SourceKey, StringComparison.InvariantCultureIgnoreCase))?.Transformation,
                 Target = m.TargetKey
             }).ToArray()
        };
    }
}

internal class SchemaData
{
    public SchemaData(string text)
    {
        Text = text;
    }

    [JsonProperty("text")]
    public string Text { get; set; }
}

internal class SourceTargetMapping
{
    [JsonProperty("source")]
    public string Source { get; set; }

    [JsonProperty("transformation")]
    public string? Transformation { get; set; }

    [JsonProperty("target")]
    public string Target { get; set; }
}
