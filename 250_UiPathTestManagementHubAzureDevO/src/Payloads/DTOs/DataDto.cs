/*
 * JSON shape with a single DisplayUrl field, read as a Uri.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class DataDto
{
    [JsonProperty("DisplayUrl")]
    public Uri DisplayUrl { get; set; }
}
