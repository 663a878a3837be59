/*
 * Project summary nested in a test suite. LastUpdateTime is a non-nullable DateTime, so a payload
 * without lastUpdateTime leaves it at DateTime.MinValue.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class ProjectReferenceDto
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("state")]
    public string State { get; set; }

    [JsonProperty("visibility")]
    public string Visibility { get; set; }

    [JsonProperty("lastUpdateTime")]
    public DateTime LastUpdateTime { get; set; }
}
