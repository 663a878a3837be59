/*
 * JSON body for a paged, sorted and searchable requirement filter by projectid, with optional
 * updatedby, testcaseid and labels.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.PagingSortingSearch;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class RequirementsFilterRequestModel : PagingSortingSearchRequestModel
{
    [JsonProperty("projectid")]
    public Guid ProjectId { get; set; }

    [JsonProperty("updatedby")]
    public Guid? UpdatedBy { get; set; }

    [JsonProperty("testcaseid")]
    public Guid? TestCaseId { get; set; }

    /// <summary>
    /// Starts as an empty array, so when the key is absent Labels can be enumerated without a null
    /// check.
    /// </summary>
    [JsonProperty("labels")]
    public string[] Labels { get; set; } = Array.Empty<string>();
}
