using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;

/// <summary>
/// A search of one object type with the service's query text.
/// </summary>
public class QueryDto
{
    [JsonProperty("object_type")] public string ObjectType { get; set; }

    [JsonProperty("fields")] public List<string> Fields { get; set; }

    [JsonProperty("query")] public string Query { get; set; }
}
