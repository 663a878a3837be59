/*
 * Sealed query-string test execution listing with paging, sorting and search, optionally scoped by
 * projectid and testsetid.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using UiPath.TestManagementHub.Common.PagingSortingSearch;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public sealed class TestExecutionsRequestModel : PagingSortingSearchRequestModel
{
    [FromQuery(Name = "projectid")]
    public Guid? ProjectId { get; set; }

    [FromQuery(Name = "testsetid")]
    public Guid? TestSetId { get; set; }
}
