namespace UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;

/// <summary>
/// The ServiceNow suite opened for a hub execution (ServiceNowTestExecutionEntity).
/// </summary>
public class ServiceNowTestExecutionDto
{
    public Guid Id { get; set; }

    public Guid ConnectionId { get; set; }

    public string SysId { get; set; }

    public Guid TmTestExecutionId { get; set; }

    public Guid TenantId { get; set; }
}
