/*
 * Holds the strings the connector shares: the token policy name, the defect types, the severity,
 * state and work item type field names and values, and the configuration field names.
 */
namespace UiPath.TestManagementHub.AzureDevOps.Connector;

public static class AzureDevOpsConnectorConstants
{
    /// <summary>
    /// This constant represents the authorization policy specifically designed for the AzureDevOps connector.
    /// </summary>
    public const string ValidTokenPolicy = "AzureDevOpsTokenValid";

    public const string DefectTypeNone = "None";

    public const string DefectTypeBug = "Bug";

    public const string DefectTypeIssue = "Issue";

    public const string DefectSeverityCritical = "1 - Critical";

    public const string DefectSeverityField = "Microsoft.VSTS.Common.Severity";

    public const string DefectStateClosed = "Closed";

    public const string DefectStateField = "System.State";

    public const string DefectWorkItemTypeField = "System.WorkItemType";

    /// <summary>
    /// Choices for the defectType form field, in the order shown; "None" comes first and is also
    /// that field's default value.
    /// </summary>
    public static string[] DefectTypes = [DefectTypeNone, DefectTypeBug, DefectTypeIssue];


    public const string ConnectorType = "AzureDevOps";
    /// <summary>
    /// These must match the keys and field names that AzureDevOpsConnector.GetFormFields spells out
    /// as literals.
    /// </summary>
    public const string ServerUrl = "serverUrl";
    public const string PersonalAccessToken = "personalAccessToken";
    public const string DefectType = "defectType";
    public const string ProjectName = "projectName";
    public const string ApiKey = "apiKey";

}
