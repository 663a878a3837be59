/*
 * Command locating a test case log by test case, execution and variation id, and naming the defect
 * to unlink.
 */
using UiPath.TestManagementHub.Common.Messaging;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UnlinkTestCaseLogFromDefect: CommandBase
{
    public Guid TestCaseId { get; set; }
    public Guid TestExecutionId { get; set; }
    public string VariationId { get; set; }
    public Guid DefectId { get; set; }
}
