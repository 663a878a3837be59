namespace UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;

/// <summary>
/// The outcome of an automation update: the test case and whether its automation id changed.
/// </summary>
public class ServiceNowAutomationIdResultDto
{
    public ServiceNowTestCaseDto TestCase { get; set; }

    public bool AutomationChanged { get; set; }
}
