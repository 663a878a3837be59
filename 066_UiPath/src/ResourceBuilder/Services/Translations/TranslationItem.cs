using System.Text.Json.Serialization;

namespace UiPath.ResourceBuilder.Services.Translations;

/// <summary>
/// Represents a single translation entry with a key and its corresponding localized value.
/// </summary>
public class TranslationItem
{
    /// <summary>
    /// JSON names are fixed camelCase, so input matches regardless of serializer naming policy.
    /// </summary>
    [JsonPropertyName("resourceKey")]
    public string ResourceKey { get; set; } = string.Empty;

    [JsonPropertyName("resourceValue")]
    public string ResourceValue { get; set; } = string.Empty;
}
