namespace UiPath.TestManagementHub.Common.Enums;

/// <summary>
/// External system a connector talks to.
/// </summary>
public enum ConnectorType
{
    Jira,
    JiraCloud,
    JiraOnPrem,
    Xray,
    XrayCloud,
    XrayServer,
    XRayCloud,
    XRayOnPrem,
    AzureDevOps,
    Redmine,
    ServiceNow,
    Qtest,
    Sap,
    WebHook
}
