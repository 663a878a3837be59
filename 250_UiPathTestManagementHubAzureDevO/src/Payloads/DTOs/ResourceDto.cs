/*
 * Work item resource carried in a webhook body. Its identifiers are long, unlike the string ids
 * elsewhere, and Fields uses the same type parameter T for every field, as chosen by
 * WorkItemWebHookDto<T>.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class ResourceDto<T>
{
    [JsonProperty("id")]
    public long Id { get; set; }

    [JsonProperty("workItemId")]
    public long WorkItemId { get; set; }

    [JsonProperty("rev")]
    public long Rev { get; set; }

    [JsonProperty("revisedDate")]
    public string RevisedDate { get; set; }

    [JsonProperty("fields")]
    public ResourceFields<T> Fields { get; set; }

    [JsonProperty("revision")]
    public Revision Revision { get; set; }

    [JsonProperty("_links")]
    public Links Links { get; set; }
}
