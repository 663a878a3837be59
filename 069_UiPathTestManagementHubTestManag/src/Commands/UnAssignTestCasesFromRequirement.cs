/*
 * Command listing test case ids to unassign from one requirement, given by id.
 */
using UiPath.TestManagementHub.Common.Messaging;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UnAssignTestCasesFromRequirement : CommandBase
{
    public Guid RequirementId { get; set; }
    public Guid[] TestCaseIds { get; set; }
}
