/*
 * Name and wiql text of a stored query, serialized as name and wiql.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class QueryDto
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("wiql")]
    public string Wiql { get; set; }
}
