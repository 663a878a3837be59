using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;

/// <summary>
/// One allowed value of a list field: its id and its label.
/// </summary>
public class FieldAllowedValueDto
{
    [JsonProperty("value")] public int Value { get; set; }

    [JsonProperty("label")] public string Label { get; set; }
}
