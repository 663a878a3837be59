using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;

/// <summary>
/// A test case, or one version of it; Version is the service's text such as "2.0".
/// </summary>
public class TestCaseDto
{
    [JsonProperty("id")] public int Id { get; set; }

    [JsonProperty("pid")] public string Pid { get; set; }

    [JsonProperty("name")] public string Name { get; set; }

    [JsonProperty("description")] public string Description { get; set; }

    [JsonProperty("web_url")] public string WebUrl { get; set; }

    [JsonProperty("test_case_version_id")] public int TestCaseVersionId { get; set; }

    [JsonProperty("version")] public string Version { get; set; }

    [JsonProperty("properties")] public List<PropertyDto> Properties { get; set; }
}
