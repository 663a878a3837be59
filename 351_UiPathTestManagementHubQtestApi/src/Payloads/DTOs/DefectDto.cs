using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;

/// <summary>
/// A defect; Pid is the key the service shows to users.
/// </summary>
public class DefectDto
{
    [JsonProperty("id")] public int Id { get; set; }

    [JsonProperty("pid")] public string Pid { get; set; }

    [JsonProperty("web_url")] public string WebUrl { get; set; }

    [JsonProperty("properties")] public List<PropertyDto> Properties { get; set; }
}
