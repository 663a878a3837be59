/*
 * Holds test case ids under the testcaseIds key, nested as pointsFilter in TestPointsQueryDto.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class PointsFilterDto
{
    [JsonProperty("testcaseIds")]
    public List<string> TestCaseIds { get; set; }
}
