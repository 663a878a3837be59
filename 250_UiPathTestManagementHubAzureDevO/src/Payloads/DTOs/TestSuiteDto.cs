/*
 * Suite listed by GetTestSuitesForTestCaseAsync; Id is an int, while Plan keeps a string id in
 * ShallowReferenceDto.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class TestSuiteDto
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("project")]
    public ProjectReferenceDto Project { get; set; }

    [JsonProperty("plan")]
    public ShallowReferenceDto Plan { get; set; }

    [JsonProperty("suiteType")]
    public string SuiteType { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }
}
