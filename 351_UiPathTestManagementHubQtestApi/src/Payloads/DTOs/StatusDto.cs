using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;

/// <summary>
/// A run status by id (see the Status constants of QtestApiConstants).
/// </summary>
public class StatusDto
{
    [JsonProperty("id")] public int Id { get; set; }

    [JsonProperty("name")] public string Name { get; set; }
}
