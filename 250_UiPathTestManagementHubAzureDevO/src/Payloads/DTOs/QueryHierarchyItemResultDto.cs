/*
 * List wrapper returned by GetQueryAsync and GetRootQueriesAsync: a count plus the hierarchy items
 * in value.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class QueryHierarchyItemResultDto
{
    [JsonProperty("count")]
    public int Count { get; set; }

    [JsonProperty("value")]
    public QueryHierarchyItemDto[] Value { get; set; }
}
