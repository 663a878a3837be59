/*
 * JSON body for paged, sorted and searchable insights over a list of TestExecutionIds, with
 * nullable status, type and finished-interval enums so each filter can be omitted.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class TestExecutionsInsightsRequestModel : PagingSortingSearchRequestModel
{
    /// <summary>
    /// Has no default, so an omitted testExecutionIds leaves the list null.
    /// </summary>
    [JsonProperty("testExecutionIds")]
    public IList<Guid> TestExecutionIds { get; set; }

    /// <summary>
    /// These enums are carried as names through StringEnumConverter, and all three are nullable,
    /// unlike in the execution filter model.
    /// </summary>
    [JsonProperty("executionStatus")]
    [JsonConverter(typeof(StringEnumConverter))]
    public TestExecutionStatus? ExecutionStatus { get; set; }

    [JsonProperty("executionType")]
    [JsonConverter(typeof(StringEnumConverter))]
    public ExecutionType? ExecutionType { get; set; }

    [JsonProperty("executionFinishedInterval")]
    [JsonConverter(typeof(StringEnumConverter))]
    public TestExecutionFinishedInterval? ExecutionFinishedInterval { get; set; }
}
