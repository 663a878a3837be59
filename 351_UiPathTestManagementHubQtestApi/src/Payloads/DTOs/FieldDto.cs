using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;

/// <summary>
/// A field of an object type; DataType holds the service's id (see DataType).
/// </summary>
public class FieldDto
{
    [JsonProperty("id")] public int Id { get; set; }

    [JsonProperty("label")] public string Label { get; set; }

    [JsonProperty("data_type")] public int DataType { get; set; }
}
