using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;

/// <summary>
/// Records the ServiceNow suite (SysId) opened for a hub execution on a connection.
/// </summary>
public class CreateTestExecution : CommandBase
{
    public Guid ConnectionId { get; set; }

    public string SysId { get; set; }

    public Guid TmTestExecutionId { get; set; }
}
