namespace UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;

/// <summary>
/// The ServiceNow test result pushed for a hub test case log (ServiceNowTestCaseLogEntity).
/// </summary>
public class ServiceNowTestCaseLogDto
{
    public Guid Id { get; set; }

    public Guid ConnectionId { get; set; }

    public Guid TmTestCaseId { get; set; }

    public Guid TmTestExecutionId { get; set; }

    public string SysId { get; set; }

    public string VariationId { get; set; }

    public Guid TenantId { get; set; }
}
