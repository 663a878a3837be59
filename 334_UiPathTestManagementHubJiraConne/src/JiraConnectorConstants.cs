namespace UiPath.TestManagementHub.Jira.Connector;

/// <summary>
/// Values the Jira connectors' settings forms share.
/// </summary>
public static class JiraConnectorConstants
{
    /// <summary>
    /// Choices of the defect type field: "None" turns defect sync off; any other value is the
    /// name of the Jira issue type that defects are created as.
    /// </summary>
    public static string[] DefectTypes { get; } = { "None", "Bug" };
}
