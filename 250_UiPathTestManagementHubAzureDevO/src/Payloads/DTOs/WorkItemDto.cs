/*
 * Id and links of a work item, returned by the create, link, patch and attachment methods.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class WorkItemDto
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("_links")]
    public Links Links { get; set; }
}
