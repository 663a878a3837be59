/*
 * Paged, sorted and searchable test step query, optionally scoped by the projectId JSON key.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.PagingSortingSearch;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class TestStepsRequestModel : PagingSortingSearchRequestModel
{
    [JsonProperty("projectId")]
    public Guid? ProjectId { get; set; }
}
