namespace UiPath.TestManagementHub.ServiceNow.Connector.BackgroundTasks;

/// <summary>
/// The automation to write onto a ServiceNow test case; no automation id clears it.
/// </summary>
public class ServiceNowUpdateAutomationBackgroundTaskArgs
{
    public Guid ConnectionId { get; set; }

    public string TestCaseSysId { get; set; }

    public Guid? AutomationId { get; set; }

    public string AutomationProjectName { get; set; }

    public string AutomationTestCaseName { get; set; }
}
