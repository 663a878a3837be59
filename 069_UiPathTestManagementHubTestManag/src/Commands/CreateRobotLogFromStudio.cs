/*
 * Command recording one robot log entry from Studio against a test case log, with its level,
 * timestamp, process, robot, Windows identity and message.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateRobotLogFromStudio : CommandBase
{
    public RobotLogLevel Level { get; set; }
    public DateTime TimeStamp { get; set; }
    public Guid TestCaseLogId { get; set; }
    public string ProcessName { get; set; }
    public string RobotName { get; set; }
    public string WindowsIdentity { get; set; }
    public string Message { get; set; }
}
