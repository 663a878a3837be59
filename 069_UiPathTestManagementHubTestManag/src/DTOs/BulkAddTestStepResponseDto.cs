/*
 * Reports how many test steps a bulk add saved and how many it ignored, along with the maximum
 * number of test steps, each as a camelCase JSON integer.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class BulkAddTestStepResponseDto
{
    [JsonProperty("savedCount")]
    public int SavedCount { get; set; }

    [JsonProperty("ignoredCount")]
    public int IgnoredCount { get; set; }

    [JsonProperty("maxNumberOfTestSteps")]
    public int MaxNumberOfTestSteps { get; set; }
}
