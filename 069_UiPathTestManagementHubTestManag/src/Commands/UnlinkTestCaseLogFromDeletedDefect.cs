/*
 * Command carrying only the id of a deleted defect.
 */
using UiPath.TestManagementHub.Common.Messaging;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UnlinkTestCaseLogFromDeletedDefect: CommandBase
{
    public Guid DefectId { get; set; }
}
