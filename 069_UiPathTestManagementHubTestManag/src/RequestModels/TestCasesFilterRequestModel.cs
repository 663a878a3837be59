/*
 * JSON body for a paged, sorted and searchable test case filter within one projectid, optionally
 * narrowed by test set, requirement, updater, studio project names, result types and labels, plus
 * two boolean switches.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class TestCasesFilterRequestModel : PagingSortingSearchRequestModel
{
    [JsonProperty("projectid")]
    public Guid ProjectId { get; set; }

    [JsonProperty("testsetid")]
    public Guid? TestSetId { get; set; }

    [JsonProperty("requirementid")]
    public Guid? RequirementId { get; set; }

    [JsonProperty("onlynotautomated")]
    public bool OnlyNotAutomated { get; set; }
    
    [JsonProperty("onlyDynamicallyAssigned")]
    public bool OnlyDynamicallyAssigned { get; set; }

    [JsonProperty("updatedby")]
    public Guid? UpdatedBy { get; set; }

    /// <summary>
    /// On serialization a null StudioProjectNames is left out of the JSON.
    /// </summary>
    [JsonProperty("studioProjectNames", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string[] StudioProjectNames { get; set; }

    [JsonProperty("resultTypes")]
    public Result[] ResultTypes { get; set; }

    /// <summary>
    /// Starts as an empty array, so an absent labels key still yields a non-null array.
    /// </summary>
    [JsonProperty("labels")]
    public string[] Labels { get; set; } = Array.Empty<string>();
}
