/*
 * Paged, sorted and searchable requirement filter for one TestExecutionId, optionally narrowed by
 * UpdatedBy and Labels; Labels has no default, so omitting it leaves null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.PagingSortingSearch;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class RequirementsByTestExecutionRequestModel : PagingSortingSearchRequestModel
{
    [JsonProperty("updatedby")]
    public Guid? UpdatedBy { get; set; }

    [JsonProperty("testexecutionid")]
    public Guid TestExecutionId { get; set; }

    [JsonProperty("labels")]
    public IEnumerable<string> Labels { get; set; }
}
