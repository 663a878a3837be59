/*
 * Paged and sorted model for requirement test case assignments, scoped by ProjectId.
 */
using System;
using UiPath.TestManagementHub.Common.PagingSorting;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class RequirementTestCaseAssignmentsRequestModel : PagingSortingRequestModel
{
    public Guid ProjectId { get; set; }
}
