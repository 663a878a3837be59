/*
 * Reply to an attachment upload; its Url is what later relations point at.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class AttachmentReferenceDto
{
    [JsonProperty("id")]
    public Guid Id { get; set; }

    [JsonProperty("url")]
    public Uri Url { get; set; }
}
