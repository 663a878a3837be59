/*
 * Command changing the ExecutionType of one test execution, identified by its id.
 */
using System;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateExecutionType : CommandBase
{
    public Guid TestExecutionId { get; set; }
    public ExecutionType ExecutionType { get; set; }
}
