/*
 * Command re-running a test execution in a project; ExecutionType stays at its enum default when
 * it is not given.
 */
using System;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class StartTestReExecution : CommandBase
{
    public Guid TestExecutionId { get; set; }

    public Guid ProjectId { get; set; }

    public ExecutionType ExecutionType { get; set; } = default;
}
