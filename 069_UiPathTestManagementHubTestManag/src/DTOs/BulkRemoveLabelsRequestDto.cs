/*
 * Bulk label-removal request whose removeAllLabels flag stays false when the JSON omits it.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class BulkRemoveLabelsRequestDto : BulkLabelsRequestBase
{
    [JsonProperty("removeAllLabels")]
    public bool RemoveAllLabels { get; set; } = false;
}
