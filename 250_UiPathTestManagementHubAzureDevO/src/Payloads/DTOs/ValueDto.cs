/*
 * Link entry with a relation name, a Uri target and attributes, read from rel, url and attributes.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class ValueDto
{
    [JsonProperty("rel")]
    public string Rel { get; set; }

    [JsonProperty("url")]
    public Uri Url { get; set; }

    [JsonProperty("attributes")]
    public AttributesDto Attributes { get; set; }

}
