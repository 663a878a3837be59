/*
 * Request body listing the test case ids to unassign from a requirement.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class UnAssignTestCasesFromRequirementRequest
{
    public Guid[] TestCaseIds { get; set; }
}
