/*
 * Paged and sorted model for test set test case assignments, scoped by ProjectId.
 */
using System;
using UiPath.TestManagementHub.Common.PagingSorting;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class TestSetTestCaseAssignmentsRequestModel : PagingSortingRequestModel
{
    public Guid ProjectId { get; set; }
}
