/*
 * Query-string test case listing with paging, sorting and search, optionally scoped by projectid,
 * testsetid, requirementid and updatedby, plus onlynotautomated; unlike the JSON filter it has no
 * labels, results or studio projects.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using UiPath.TestManagementHub.Common.PagingSortingSearch;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class TestCasesRequestModel : PagingSortingSearchRequestModel
{
    [FromQuery(Name = "projectid")]
    public Guid? ProjectId { get; set; }

    [FromQuery(Name = "testsetid")]
    public Guid? TestSetId { get; set; }

    [FromQuery(Name = "requirementid")]
    public Guid? RequirementId { get; set; }

    [FromQuery(Name = "onlynotautomated")]
    public bool OnlyNotAutomated { get; set; }

    [FromQuery(Name = "updatedby")]
    public Guid? UpdatedBy { get; set; }
}
