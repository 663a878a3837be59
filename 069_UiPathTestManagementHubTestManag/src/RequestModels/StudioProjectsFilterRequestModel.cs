/*
 * Paged, sorted and searchable studio project filter, optionally scoped by the projectid key.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.PagingSortingSearch;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class StudioProjectsFilterRequestModel : PagingSortingSearchRequestModel
{
    [JsonProperty("projectid")]
    public Guid? ProjectId { get; set; }
}
