/*
 * Query-string test set listing with paging, sorting and search in projectid, optionally narrowed
 * by updatedby.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using UiPath.TestManagementHub.Common.PagingSortingSearch;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class TestSetsRequestModel : PagingSortingSearchRequestModel
{
    [FromQuery(Name = "projectid")]
    public Guid ProjectId { get; set; }

    [FromQuery(Name = "updatedby")]
    public Guid? UpdatedBy { get; set; }
}
