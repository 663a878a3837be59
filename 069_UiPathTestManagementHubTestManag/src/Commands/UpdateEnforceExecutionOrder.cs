/*
 * Command turning enforced execution order on or off for one test execution.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateEnforceExecutionOrder: CommandBase
{
    public Guid TestExecutionId { get; set; }
    public bool EnforceExecutionOrder { get; set; }
}
