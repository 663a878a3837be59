/*
 * Command carrying only an optional defect id, which is null when not set.
 */
using UiPath.TestManagementHub.Common.Messaging;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class SetTestCaseLogFromDefect: CommandBase
{
    public Guid? DefectId { get; set; }
}
