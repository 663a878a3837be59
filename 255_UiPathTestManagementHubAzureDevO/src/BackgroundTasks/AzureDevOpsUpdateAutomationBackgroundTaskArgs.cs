namespace UiPath.TestManagementHub.AzureDevOps.Connector.BackgroundTasks;

/// <summary>
/// The automation to write onto an Azure DevOps test case work item; no automation id clears it.
/// </summary>
public class AzureDevOpsUpdateAutomationBackgroundTaskArgs
{
    public Guid ConnectionId { get; set; }

    public string TestCaseWorkItemId { get; set; }

    public Guid? AutomationId { get; set; }

    public string AutomationProjectName { get; set; }

    public string AutomationTestCaseName { get; set; }
}
