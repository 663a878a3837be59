/*
 * Command moving a test step, named by Id, to the given TargetPosition.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class MoveTestStepToPosition : CommandBase
{
    public Guid Id { get; set; }
    public int TargetPosition { get; set; }
}
