namespace UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;

/// <summary>
/// A ServiceNow test case linked to a hub test case (ServiceNowTestCaseEntity).
/// </summary>
public class ServiceNowTestCaseDto : ServiceNowEntityDto
{
    public Guid TmTestCaseId { get; set; }

    public Guid? AutomationId { get; set; }
}
