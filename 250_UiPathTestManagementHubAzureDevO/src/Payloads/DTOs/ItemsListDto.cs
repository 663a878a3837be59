/*
 * Generic count-and-value envelope used for list replies such as created test results and test
 * suites.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class ItemsListDto<T>
{
    [JsonProperty("count")]
    public int Count { get; set; }

    [JsonProperty("value")]
    public List<T> Value { get; set; }
}
