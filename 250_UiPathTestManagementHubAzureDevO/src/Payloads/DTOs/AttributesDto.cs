/*
 * Comment carried on a work item relation, such as a link or an attached file.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class AttributesDto
{
    [JsonProperty("comment")]
    public string Comment { get; set; }
}
