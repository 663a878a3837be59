namespace UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;

/// <summary>
/// The local copy of a ServiceNow record (ServiceNowBaseEntity).
/// </summary>
public abstract class ServiceNowEntityDto
{
    public Guid Id { get; set; }

    public Guid ConnectionId { get; set; }

    public string SysId { get; set; }

    public Guid TmProjectId { get; set; }

    public Guid TenantId { get; set; }
}
