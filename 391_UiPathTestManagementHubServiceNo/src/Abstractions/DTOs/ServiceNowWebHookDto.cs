namespace UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;

/// <summary>
/// The body of a ServiceNow webhook call: what happened ("create", "update", "delete") to which
/// record.
/// </summary>
public class ServiceNowWebHookDto
{
    public string EventType { get; set; }

    public string SysId { get; set; }

    public string SysClassName { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }
}
