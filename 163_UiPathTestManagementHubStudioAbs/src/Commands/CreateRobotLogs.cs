/*
 * Batches robot log commands; each item also keeps its own TestCaseLogId.
 */
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Studio.Abstractions.Commands;

public class CreateRobotLogs : CommandBase
{
    public Guid TestCaseLogId { get; set; }
    public IEnumerable<CreateRobotLog>? RobotLogs { get; set; }
}
