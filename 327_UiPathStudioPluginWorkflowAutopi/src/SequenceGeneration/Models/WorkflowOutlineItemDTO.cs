using System.Text.Json.Serialization;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Models;

/// <summary>
/// Lightweight DTO for sending xaml structure to the AI model.
/// Each node is a step in a workflow, serialized in ultra-compact JSON (minified, no extra whitespace).
/// </summary>
internal class WorkflowOutlineItemDTO
{
    /// <summary>
    /// Null members are left out of the JSON to keep each outline node compact.
    /// </summary>
    [JsonPropertyName("displayName")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? DisplayName { get; set; }

    [JsonPropertyName("nodeName")]
    public required string NodeName { get; set; }

    [JsonPropertyName("annotation")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Annotation { get; set; }

    /// <summary>
    /// Leaf steps keep Items null rather than an empty list, so no "items" property is written for
    /// them.
    /// </summary>
    [JsonPropertyName("items")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<WorkflowOutlineItemDTO>? Items { get; set; }
}
