using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.WebHook.Connector.Domain;
using UiPath.TestManagementHub.WebHook.Connector.Properties;

namespace UiPath.TestManagementHub.WebHook.Connector;

/// <summary>
/// Connector plug-in for webhooks: supplies the name, icon, default capabilities and the settings
/// form the hub shows for this connector type.
/// </summary>
public class WebHookConnector : ConnectorPlugin
{
    public override string Name => "WebHook";
    public override ConnectorType ConnectorType => ConnectorType.WebHook;
    public override string Description => "This is connector for integrating using webhooks.";
    /// <summary>
    /// Embeds the icon as a base64 data URI, so no separate image URL has to be served.
    /// </summary>
    public override string Image => $"data:image/png;base64,{Convert.ToBase64String(UiPath.TestManagementHub.WebHook.Connector.Properties.Resources.webhook)}";

    /// <summary>
    /// Defaults sync only defects and executions; the configuration service overrides these two
    /// from the stored event types.
    /// </summary>
    public override Capabilities GetDefaultCapabilities()
    {
        return new Capabilities
        {
            SyncRequirements = false,
            SyncDefects = true,
            SyncExecutions = true,
            SyncTestCases = false
        };
    }

    /// <summary>
    /// Fields are returned sorted by DisplayOrder; allowInsecureSsl and supportsDefectStats both
    /// use 3, so their relative order is not fixed by that value.
    /// </summary>
    public override IEnumerable<FormFieldDto> GetDefaultConfiguration() => GetFormFields().Values
            .OrderBy(f=>f.DisplayOrder);

    /// <summary>
    /// Builds a fresh dictionary on every call, so callers may set values on the returned fields
    /// without affecting other callers. The keys are the names the configuration service looks up.
    /// </summary>
    internal static IReadOnlyDictionary<string, FormFieldDto> GetFormFields() => new Dictionary<string, FormFieldDto>()
    {
        {"payloadUrl", new FormFieldDto("payloadUrl", Resources.ConfigFormPayloadUrl, 
            readOnly: true, 
            required:true, 
            valueType:FormFieldValueType.TextBox,
            value: string.Empty).SetDisplayOrder(0)},

        {"authenticationHeaderType", new FormFieldDto("authenticationHeaderType", Resources.ConfigFormAuthenticationHeaderType,
            readOnly: false,
            required:true,
            value:WebHookAuthenticationHeader.HMACSHA256,
            valueType: FormFieldValueType.DropDown,
            listOptions:Enum.GetNames(typeof(WebHookAuthenticationHeader))).SetDisplayOrder(1)},
        
        {"secret", new FormFieldDto("secret", Resources.ConfigFormSecret, 
            false,
            false,
            true,
            false,
            valueType: FormFieldValueType.SecretTextBox,
            value:string.Empty).SetDisplayOrder(2)},

         {"allowInsecureSsl",new FormFieldDto("allowInsecureSsl", Resources.ConfigFormAllowInsecureSsl,
            readOnly: false,
            required: true,
            value:YesNoChoice.No,
            valueType:FormFieldValueType.DropDown,
            listOptions:Enum.GetNames(typeof(YesNoChoice))).SetDisplayOrder(3)},
        {"supportsDefectStats",new FormFieldDto("supportsDefectStats", Resources.ConfigFormSupportsDefectStats,
            readOnly: false,
            required: true,
            value:YesNoChoice.No,
            valueType:FormFieldValueType.DropDown,
            listOptions:Enum.GetNames(typeof(YesNoChoice))).SetDisplayOrder(3)},
        
        {"apiKey", new FormFieldDto("apiKey", Resources.ConfigFormApiKey,
            readOnly: false,
            required: false,
            valueType: FormFieldValueType.TextBox, 
            syncRequired:false,
            value: string.Empty).SetDisplayOrder(4)},
    };
}
