using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;

/// <summary>
/// A project of the test-management service.
/// </summary>
public class ProjectDto
{
    [JsonProperty("id")] public int Id { get; set; }

    [JsonProperty("name")] public string Name { get; set; }

    [JsonProperty("description")] public string Description { get; set; }
}
