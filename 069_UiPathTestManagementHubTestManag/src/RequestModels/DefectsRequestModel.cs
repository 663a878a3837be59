/*
 * Paged and sorted defect query, optionally narrowed by the projectid query parameter, with no
 * search.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using UiPath.TestManagementHub.Common.PagingSorting;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class DefectsRequestModel : PagingSortingRequestModel
{
    [FromQuery(Name = "projectid")]
    public Guid? ProjectId { get; set; }
}
