/*
 * Describes the Azure DevOps connector to the host: its name, type, description, image, the four
 * sync capabilities it turns on and the configuration form it shows. GetDefaultConfiguration
 * builds its list from GetFormFields, so the form fields are defined in one place and come back
 * sorted by their display order.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.TestManagementHub.AzureDevOps.Connector.Properties;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;

namespace UiPath.TestManagementHub.AzureDevOps.Connector;
public class AzureDevOpsConnector : ConnectorPlugin
{
    /// <summary>
    /// The connector name is the same "AzureDevOps" string that keys the defect command handler in
    /// the plugin initializer.
    /// </summary>
    public override string Name => AzureDevOpsConnectorConstants.ConnectorType;

    /// <remarks>For existing connectors only! Don't add new ones; they will be automatically deducted based on connector's name</remarks>
    public override ConnectorType ConnectorType => ConnectorType.AzureDevOps;
    
    public override string Description => "This is an Azure DevOps connector for integrating Azure DevOps.";

    public override string Image => ImagesBase64.AzureDevOpsConnector;

    public override Capabilities GetDefaultCapabilities() => new()
    {
        SyncRequirements = true,
        SyncDefects = true,
        SyncExecutions = true,
        SyncTestCases = true
    };

    /// <summary>
    /// Sorting by DisplayOrder puts serverUrl first (0) and apiKey last (4), so the form order does
    /// not depend on how the dictionary enumerates.
    /// </summary>
    public override IEnumerable<FormFieldDto> GetDefaultConfiguration() => GetFormFields().Values.OrderBy(f => f.DisplayOrder);

    /// <summary>
    /// A new dictionary and new field objects are built on every call. Each key equals the field
    /// name passed to its FormFieldDto and repeats a name from AzureDevOpsConnectorConstants. The
    /// defectType field defaults to "None" and offers DefectTypes as its choices.
    /// </summary>
    internal static IReadOnlyDictionary<string, FormFieldDto> GetFormFields() => new Dictionary<string, FormFieldDto>
    {
        {"serverUrl", new FormFieldDto("serverUrl", Resources.ConfigFormServerUrl, true, true, true, true, string.Empty, FormFieldValueType.String).SetDisplayOrder(0)},
        {"personalAccessToken", new FormFieldDto("personalAccessToken", Resources.ConfigFormPersonalAccessToken, false, false, true, true, string.Empty, FormFieldValueType.Password).SetDisplayOrder(1)},
        {"defectType", new FormFieldDto("defectType", Resources.ConfigFormDefectType, false, true, true, true, "None", FormFieldValueType.Select, AzureDevOpsConnectorConstants.DefectTypes).SetDisplayOrder(2)},
        {"projectName", new FormFieldDto("projectName", Resources.ConfigFormProjectName, false, true, true, true, string.Empty, FormFieldValueType.String).SetDisplayOrder(3)},
        {"apiKey", new FormFieldDto("apiKey", Resources.ConfigFormApiKey, false, true, false, false, string.Empty, FormFieldValueType.String).SetDisplayOrder(4)}
    };
}
