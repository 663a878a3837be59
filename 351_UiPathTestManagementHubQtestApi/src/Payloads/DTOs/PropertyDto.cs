using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;

/// <summary>
/// One field value of a test case, requirement or defect; the value travels as text.
/// </summary>
public class PropertyDto
{
    [JsonProperty("field_id")] public int FieldId { get; set; }

    [JsonProperty("field_name")] public string FieldName { get; set; }

    [JsonProperty("field_value")] public string FieldValue { get; set; }
}
