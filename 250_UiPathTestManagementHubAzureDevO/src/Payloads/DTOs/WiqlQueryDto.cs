/*
 * Wraps one query string under the query key.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class WiqlQueryDto
{
    [JsonProperty("query")]
    public string Query { get; set; }
}
