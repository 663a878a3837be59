namespace UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;

/// <summary>
/// A ServiceNow requirement linked to a hub requirement (ServiceNowRequirementEntity).
/// </summary>
public class ServiceNowRequirementDto : ServiceNowEntityDto
{
    public Guid TmRequirementId { get; set; }
}
