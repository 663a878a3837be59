/*
 * Work item references returned by QueryWorkItemsAsync under workItems.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class WorkItemQueryResultDto
{
    [JsonProperty("workItems")]
    public WorkItemReferenceDto[] WorkItems { get; set; }
}
