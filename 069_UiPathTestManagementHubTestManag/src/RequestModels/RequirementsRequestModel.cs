/*
 * Query-string requirement listing in which projectid binds to a non-nullable Guid, so a missing
 * value becomes Guid.Empty, while updatedby and testcaseid are optional.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class RequirementsRequestModel : PagingSortingSearchRequestModel
{
    [FromQuery(Name = "projectid")]
    public Guid ProjectId { get; set; }

    [FromQuery(Name = "updatedby")]
    public Guid? UpdatedBy { get; set; }

    [FromQuery(Name = "testcaseid")]
    public Guid? TestCaseId { get; set; }
}
