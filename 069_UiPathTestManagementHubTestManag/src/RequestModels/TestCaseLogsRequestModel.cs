/*
 * Query-string model for paged, sorted and searchable test case logs, filtered by onlyFailed,
 * hasTestCase, a Results array and explicit TestCaseLogIds.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class TestCaseLogsRequestModel : PagingSortingSearchRequestModel
{
    [FromQuery(Name = "onlyFailed")]
    public bool OnlyFailed { get; set; }

    /// <summary>
    /// The explicit false equals the bool default, so an omitted hasTestCase is false either way.
    /// </summary>
    [FromQuery(Name = "hasTestCase")]
    public bool HasTestCase { get; set; } = false;

    [FromQuery(Name = "results")]
    public Result[] Results { get; set; }

    [FromQuery(Name = "testCaseLogIds")]
    public Guid[] TestCaseLogIds { get; set; }
}
