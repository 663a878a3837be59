/*
 * Returned by GetTestPointsForTestCasesAsync; holds the points list and a pointsFilter with test
 * case ids.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class TestPointsQueryDto
{
    [JsonProperty("points")]
    public List<TestPointDto> Points { get; set; }

    [JsonProperty("pointsFilter")]
    public PointsFilterDto PointsFilter { get; set; }
}
