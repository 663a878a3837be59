using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;

/// <summary>
/// Records the ServiceNow test result (SysId) pushed for a hub test case log.
/// </summary>
public class CreateTestCaseLog : CommandBase
{
    public string SysId { get; set; }

    public Guid ConnectionId { get; set; }

    public Guid TmTestExecutionId { get; set; }

    public Guid TmTestCaseId { get; set; }

    public string VariationId { get; set; }
}
