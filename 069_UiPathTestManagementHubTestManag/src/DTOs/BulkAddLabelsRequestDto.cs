/*
 * Bulk label-add request built on the shared base, with a removeOtherLabels flag that stays false
 * when the JSON omits it.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class BulkAddLabelsRequestDto : BulkLabelsRequestBase
{
    [JsonProperty("removeOtherLabels")]
    public bool RemoveOtherLabels { get; set; } = false;
}
