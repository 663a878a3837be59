/*
 * JSON body for a paged, sorted and searchable test set filter in projectid, optionally by
 * updater, Source values, test set ids and labels.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class TestSetsFilterRequestModel : PagingSortingSearchRequestModel
{
    [JsonProperty("projectid")]
    public Guid ProjectId { get; set; }

    [JsonProperty("updatedby")]
    public Guid? UpdatedBy { get; set; }

    [JsonProperty("sources")]
    public Source[] Sources { get; set; }

    /// <summary>
    /// The ids arrive as strings rather than Guids, so no Guid parsing happens during
    /// deserialization.
    /// </summary>
    [JsonProperty("testsetids")]
    public string[] TestSetIds { get; set; }

    [JsonProperty("labels")]
    public string[] Labels { get; set; } = Array.Empty<string>();
}
