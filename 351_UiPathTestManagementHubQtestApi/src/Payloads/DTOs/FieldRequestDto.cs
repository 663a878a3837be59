using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;

/// <summary>
/// Body that creates a field.
/// </summary>
public class FieldRequestDto
{
    [JsonProperty("label")] public string Label { get; set; }

    [JsonProperty("data_type")] public int DataType { get; set; }
}
