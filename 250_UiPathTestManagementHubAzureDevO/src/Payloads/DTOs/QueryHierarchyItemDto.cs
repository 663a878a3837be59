/*
 * One node of the stored query tree; IsFolder is nullable and stays null when the payload has no
 * isFolder value.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class QueryHierarchyItemDto
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("isFolder")]
    public bool? IsFolder { get; set; }

    [JsonProperty("_links")]
    public Links Links { get; set; }
}
