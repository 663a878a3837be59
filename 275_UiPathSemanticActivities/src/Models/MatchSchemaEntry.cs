/*
 * JSON shape of a schema match, with snake_case property names set through Newtonsoft attributes.
 * From flattens a SchemaMatching into lists of source and target keys plus one mapping per user
 * mapping.
 */
using Newtonsoft.Json;
using UiPath.Semantic.Activities.Extensions;

namespace UiPath.Semantic.Activities.Models;

internal class MatchSchemaEntry
{
    [JsonProperty("source")]
    public SchemaData[] Source { get; set; }

    [JsonProperty("target")]
    public SchemaData[] Target { get; set; }

    [JsonProperty("user_mappings")]
    public SourceTargetMapping[] Mappings { get; set; } = Array.Empty<SourceTargetMapping>();

    /// <summary>
    /// From never sets this, so it stays empty unless assigned afterwards.
    /// </summary>
    [JsonProperty("target_doctype")]
    public string TargetDocType { get; set; } = string.Empty;

    /// <summary>
    /// Returns null for null input. Each mapping takes its transformation from the first source
    /// element whose key equals the mapping's source key, ignoring case. A mapping with no source
    /// element, or with no such element, gets a null transformation.
    /// </summary>
    public static MatchSchemaEntry From(SchemaMatching matching)
    {
        if (matching == null)
        {
            return null;
        }

        return new MatchSchemaEntry
        {
             Source = matching.SourceSchema.GetElements().Select(e => new SchemaData(e.Key)).ToArray(),
             Target = matching.TargetSchema.GetElements().Select(e => new SchemaData(e.Key)).ToArray(),
             Mappings = matching.Mappings.Select(m => new SourceTargetMapping
             {
                 Source = m.SourceElement?.Key,
                 Transformation = matching.SourceSchema.GetElements().FirstOrDefault(s => s.Key.Equals(m.SourceElement?.Key, StringComparison.InvariantCultureIgnoreCase))?.Transformation,
                 Target = m.TargetElement?.Key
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
