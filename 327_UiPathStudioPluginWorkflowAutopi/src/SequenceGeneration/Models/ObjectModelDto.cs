/*
 * A serializable data carrier for a tree of named objects, mapped to snake_case JSON names such as
 * taxonomy_type. Each node may nest further nodes of the same type through Children.
 */
using System.Text.Json.Serialization;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Models;

[Serializable]
public class ObjectModelDto
{
    [JsonPropertyName("name")]
    public string Name { get; set; }
    
    [JsonPropertyName("description")]
    public string Description { get; set; }
    
    [JsonPropertyName("taxonomy_type")]
    public string TaxonomyType { get; set; }
    
    [JsonPropertyName("type")]
    public string Type { get; set; }
    
    [JsonPropertyName("reference")]
    public string Reference { get; set; }
    
    [JsonPropertyName("children")]
    public List<ObjectModelDto> Children { get; set; }
}
