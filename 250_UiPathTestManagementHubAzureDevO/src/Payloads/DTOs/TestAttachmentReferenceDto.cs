/*
 * Id and url returned by CreateTestResultAttachmentAsync; Url is deserialized into a System.Uri.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class TestAttachmentReferenceDto
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("url")]
    public Uri Url { get; set; }
}
