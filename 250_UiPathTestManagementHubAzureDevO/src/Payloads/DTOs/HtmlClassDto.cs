/*
 * A link entry holding only its href, deserialised as a Uri.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class HtmlClassDto
{
    [JsonProperty("href")]
    public Uri Href { get; set; }
}
