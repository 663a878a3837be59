/*
 * Counts of failed and passed deletions, written under the capitalized JSON keys Failed and
 * Passed.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class BulkDeleteResponseDto
{
    [JsonProperty("Failed")]
    public int Failed { get; set; }

    [JsonProperty("Passed")]
    public int Passed { get; set; }
}
