/*
 * Command to start one test case within a given test execution, with a flag allowing external
 * entities.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class StartTestCaseExecution : CommandBase
{
    public Guid TestCaseId { get; set; }
    public Guid TestExecutionId { get; set; }
    public bool AllowExternalEntity { get; set; }
}
