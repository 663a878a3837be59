/*
 * JSON body for a paged, sorted and searchable test execution filter within projectid, optionally
 * by updater and test set, plus enums for execution status, type and finished interval.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class TestExecutionsFilterRequestModel : PagingSortingSearchRequestModel
{
    [JsonProperty("projectid")]
    public Guid ProjectId { get; set; }

    [JsonProperty("updatedby")]
    public Guid? UpdatedBy { get; set; }

    [JsonProperty("testsetid")]
    public Guid? TestSetId { get; set; }

    /// <summary>
    /// StringEnumConverter writes and reads this enum by name; because it is non-nullable, an
    /// absent value leaves the enum's default, whereas ExecutionType below can stay null.
    /// </summary>
    [JsonProperty("executionStatus")]
    [JsonConverter(typeof(StringEnumConverter))]
    public TestExecutionStatus ExecutionStatus { get; set; }

    [JsonProperty("executionType")]
    [JsonConverter(typeof(StringEnumConverter))]
    public ExecutionType? ExecutionType { get; set; }

    [JsonProperty("executionFinishedInterval")]
    [JsonConverter(typeof(StringEnumConverter))]
    public TestExecutionFinishedInterval ExecutionFinishedInterval { get; set; }
}
