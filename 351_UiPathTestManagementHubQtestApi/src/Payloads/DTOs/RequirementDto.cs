using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;

public class RequirementDto
{
    [JsonProperty("id")] public int Id { get; set; }

    [JsonProperty("pid")] public string Pid { get; set; }

    [JsonProperty("name")] public string Name { get; set; }

    [JsonProperty("description")] public string Description { get; set; }

    [JsonProperty("web_url")] public string WebUrl { get; set; }

    [JsonProperty("properties")] public List<PropertyDto> Properties { get; set; }
}
