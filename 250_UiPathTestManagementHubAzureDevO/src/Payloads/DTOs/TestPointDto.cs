/*
 * Test point tying a test case to a plan, suite and configuration, as listed in
 * TestPointsQueryDto.Points. Outcome and State are plain strings here, not the enums used for
 * results and runs.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class TestPointDto
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("configuration")]
    public ShallowReferenceDto Configuration { get; set; }

    [JsonProperty("outcome")]
    public string Outcome { get; set; }

    [JsonProperty("state")]
    public string State { get; set; }

    [JsonProperty("testCase")]
    public WorkItemReferenceDto TestCase { get; set; }

    [JsonProperty("testPlan")]
    public ShallowReferenceDto TestPlan { get; set; }

    [JsonProperty("testSuite")]
    public ShallowReferenceDto TestSuite { get; set; }
}
