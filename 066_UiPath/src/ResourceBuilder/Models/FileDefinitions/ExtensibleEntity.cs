using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UiPath.ResourceBuilder.Models.FileDefinitions;

/// <summary>
/// Provides a standard mechanism to express the key attribute of any type and additional extension content
/// </summary>
public abstract class ExtensibleEntity<TKey>
{
    /// <summary>
    /// Defines the key attribute
    /// </summary>
    public required TKey Key { get; set; }

    /// <summary>
    /// Additional untyped properties
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement> ExtensionData { get; set; }
}
