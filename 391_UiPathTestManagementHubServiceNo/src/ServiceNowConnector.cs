using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.ServiceNow.Connector.Properties;

namespace UiPath.TestManagementHub.ServiceNow.Connector;

/// <summary>
/// Plugin descriptor for ServiceNow: supplies the name, image, default capabilities and the
/// connection settings form.
/// </summary>
public class ServiceNowConnector : ConnectorPlugin
{
    /// <summary>
    /// The type the handlers compare connector events with, and the key of the defect command
    /// handler.
    /// </summary>
    public override string Name => "ServiceNow";

    public override ConnectorType ConnectorType => ConnectorType.ServiceNow;

    public override string Description => "This is a ServiceNow connector for integrating ServiceNow.";

    public override string Image => $"data:image/png;base64,{Convert.ToBase64String(Resources.ServiceNowLogo)}";

    /// <summary>
    /// Every sync area starts enabled; the configuration service turns defects off for the defect
    /// type "None".
    /// </summary>
    public override Capabilities GetDefaultCapabilities() => new()
    {
        SyncRequirements = true,
        SyncDefects = true,
        SyncExecutions = true,
        SyncTestCases = true
    };

    public override IEnumerable<FormFieldDto> GetDefaultConfiguration() => GetFormFields().Values.OrderBy(f => f.DisplayOrder);

    /// <summary>
    /// A new dictionary on every call, keyed by the names the configuration service and the
    /// connection handler look up. The API key is the webhook token the service issues, so it is
    /// shown but not edited.
    /// </summary>
    public static IReadOnlyDictionary<string, FormFieldDto> GetFormFields() => new Dictionary<string, FormFieldDto>
    {
        { "serverUrl", new FormFieldDto("serverUrl", Resources.ConfigFormServerUrl, isRequired: true, defaultValue: string.Empty).SetDisplayOrder(0) },
        { "userName", new FormFieldDto("userName", Resources.ConfigFormUserName, isRequired: true, defaultValue: string.Empty).SetDisplayOrder(1) },
        { "password", new FormFieldDto("password", Resources.ConfigFormPassword, isRequired: true, defaultValue: string.Empty, type: FormFieldValueType.Password).SetDisplayOrder(2) },
        { "defectType", new FormFieldDto("defectType", Resources.ConfigFormDefectType, isRequired: true, defaultValue: "None", type: FormFieldValueType.Select, options: new[] { "None", "Defect" }).SetDisplayOrder(3) },
        { "apiKey", new FormFieldDto("apiKey", Resources.ConfigFormApiKey, isEnabled: false, defaultValue: string.Empty).SetDisplayOrder(4) }
    };
}
