/*
 * One robot log entry as a command message, with its severity, time, origin and text, tied to one
 * test case execution log through TestCaseLogId.
 */
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Studio.Abstractions.Enums;

namespace UiPath.TestManagementHub.Studio.Abstractions.Commands;

public class CreateRobotLog : CommandBase
{
    public RobotLogLevel Level { get; set; }
    public DateTime TimeStamp { get; set; }
    public Guid TestCaseLogId { get; set; }
    public string? ProcessName { get; set; }
    public string? RobotName { get; set; }
    public string? WindowsIdentity { get; set; }
    public string? Message { get; set; }
}
