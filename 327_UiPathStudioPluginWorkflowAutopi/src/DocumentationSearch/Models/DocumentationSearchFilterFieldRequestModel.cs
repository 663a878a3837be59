/*
 * Describes the filter part of a documentation search request: product, delivery option and
 * version lists, exclusion lists, and two flags. The snake_case JSON names are fixed by
 * attributes, while Products and Versions take their names from the serializer's naming policy.
 */
using System.Text.Json.Serialization;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Models;

internal class DocumentationSearchFilterFieldRequestModel
{
    public string[]? Products { get; set; }

    [JsonPropertyName("delivery_options")]
    public string[]? DeliveryOptions { get; set; }

    public string[]? Versions { get; set; }

    [JsonPropertyName("search_relevant_products")]
    public bool SearchRelevantProducts { get; set; }

    [JsonPropertyName("extract_filter_from_question")]
    public bool ExtractFilterFromQuestion { get; set; }

    [JsonPropertyName("exclude_products")]
    public string[]? ExcludeProducts { get; set; }

    [JsonPropertyName("exclude_delivery_options")]
    public string[]? ExcludeDeliveryOptions { get; set; }
}
