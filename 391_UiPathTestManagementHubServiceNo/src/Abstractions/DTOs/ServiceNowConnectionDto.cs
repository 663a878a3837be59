namespace UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;

/// <summary>
/// A stored ServiceNow connection (ServiceNowConnectionEntity); Password is the protected value.
/// </summary>
public class ServiceNowConnectionDto
{
    public Guid Id { get; set; }

    public string ServerUrl { get; set; }

    public string UserName { get; set; }

    public string Password { get; set; }

    public Guid TmProjectId { get; set; }

    public string DefectType { get; set; }

    public string Token { get; set; }

    public Guid TenantId { get; set; }
}
