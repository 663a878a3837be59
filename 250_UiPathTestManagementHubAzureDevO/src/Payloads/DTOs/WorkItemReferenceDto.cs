using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

/// <summary>
/// Reference to a work item with an int id; Name, Type, Url and WebUrl are object, so they take
/// whatever JSON value arrives.
/// </summary>
public class WorkItemReferenceDto
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("name")]
    public object Name { get; set; }

    [JsonProperty("type")]
    public object Type { get; set; }

    [JsonProperty("url")]
    public object Url { get; set; }

    [JsonProperty("webUrl")]
    public object WebUrl { get; set; }
}
