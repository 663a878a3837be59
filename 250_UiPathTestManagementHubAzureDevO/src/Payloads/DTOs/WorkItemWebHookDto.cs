/*
 * Full work item event body: adds messages, the resource, a creation time and data to the base id
 * and event type. T is passed down to ResourceDto<T> and its fields.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class WorkItemWebHookDto<T> : WebHookDto
{
    [JsonProperty("message")]
    public MessageDto Message { get; set; }

    [JsonProperty("detailedMessage")]
    public MessageDto DetailedMessage { get; set; }

    [JsonProperty("resource")]
    public ResourceDto<T> Resource { get; set; }

    [JsonProperty("createdDate")]
    public DateTimeOffset CreatedDate { get; set; }

    [JsonProperty("data")]
    public DataDto Data { get; set; }
}
