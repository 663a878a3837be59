/*
 * Message carrying a batch of Studio robot log entries, grouped under a single TestCaseLogId that
 * they all belong to.
 */
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
public class CreateRobotLogsFromStudio : CommandBase
{
    public Guid TestCaseLogId { get; set; }
    public IEnumerable<CreateRobotLogFromStudio> RobotLogs { get; set; }
}
