/*
 * Test execution DTO extended with passed, failed and none counts, each serialized under a
 * lowercase JSON name.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class TestExecutionWithStatsDto : TestExecutionDto
{
    [JsonProperty("passed")]
    public int Passed { get; set; }

    [JsonProperty("failed")]
    public int Failed { get; set; }

    [JsonProperty("none")]
    public int None { get; set; }

}
