/*
 * Command naming a test execution by id and an ExecutionType, which has no initializer here.
 */
using System;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class ExecutePendingExecution : CommandBase
{
    public Guid TestExecutionId { get; set; }

    public ExecutionType ExecutionType { get; set; }
}
