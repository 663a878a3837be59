/*
 * Describes the webhook connector to the host: its name, type, description, icon, default
 * capabilities and configuration form fields. GetFormFields builds a new dictionary of new field
 * objects on every call, keyed by field name. WebHookConfigurationService fills those entries by
 * key, so the keys here and there must match or the indexer throws KeyNotFoundException.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.WebHook.Connector.Domain;
using UiPath.TestManagementHub.WebHook.Connector.Properties;

namespace UiPath.TestManagementHub.WebHook.Connector;

public class WebHookConnector : ConnectorPlugin
{
    public override string Name => "WebHook";
    public override ConnectorType ConnectorType => ConnectorType.WebHook;
    public override string Description => "This is connector for integrating using webhooks.";
    /// <summary>
    /// The embedded PNG bytes are base64-encoded into a data URI each time the property is read.
    /// </summary>
    public override string Image => $"data:image/png;base64,{Convert.ToBase64String(UiPath.TestManagementHub.WebHook.Connector.Properties.Resources.webhook)}";

    /// <summary>
    /// Defects and executions sync by default, and the configuration service overrides just these
    /// two from the stored event types.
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
    /// Sorted by DisplayOrder, unlike the filled-in fields the configuration service returns.
    /// </summary>
    public override IEnumerable<FormFieldDto> GetDefaultConfiguration() => GetFormFields().Values
            .OrderBy(f=>f.DisplayOrder);

    /// <summary>
    /// payloadUrl is the only field created with isEnabled false. Choice fields take their options
    /// from enum names, such as YesNoChoice for both yes/no fields and WebHookAuthenticationHeader,
    /// defaulting to HMACSHA256, for the header type.
    /// </summary>
    internal static IReadOnlyDictionary<string, FormFieldDto> GetFormFields() => new Dictionary<string, FormFieldDto>()
    {
        {"payloadUrl", new FormFieldDto("payloadUrl", Resources.ConfigFormPayloadUrl, 
            isEnabled: false, 
            isRequired: true, 
            type: FormFieldValueType.String,
            defaultValue: string.Empty).SetDisplayOrder(0)},

        {"authenticationHeaderType", new FormFieldDto("authenticationHeaderType", Resources.ConfigFormAuthenticationHeaderType,
            isEnabled: true,
            isRequired: true,
            defaultValue: WebHookAuthenticationHeader.HMACSHA256,
            type: FormFieldValueType.Choice,
            options: Enum.GetNames(typeof(WebHookAuthenticationHeader))).SetDisplayOrder(1)},
        
        {"secret", new FormFieldDto("secret", Resources.ConfigFormSecret, 
            isRequired: false,
            isEnabled: true,
            type: FormFieldValueType.Secret,
            defaultValue: string.Empty).SetDisplayOrder(2)},

         {"allowInsecureSsl",new FormFieldDto("allowInsecureSsl", Resources.ConfigFormAllowInsecureSsl,
            isEnabled: true,
            isRequired: true,
            defaultValue: YesNoChoice.No,
            type: FormFieldValueType.Choice,
            options: Enum.GetNames(typeof(YesNoChoice))).SetDisplayOrder(3)},
        {"supportsDefectStats",new FormFieldDto("supportsDefectStats", Resources.ConfigFormSupportsDefectStats,
            isEnabled: true,
            isRequired: true,
            defaultValue: YesNoChoice.No,
            type: FormFieldValueType.Choice,
            options: Enum.GetNames(typeof(YesNoChoice))).SetDisplayOrder(3)},
        
        {"apiKey", new FormFieldDto("apiKey", Resources.ConfigFormApiKey,
            isEnabled: true,
            isRequired: false,
            type: FormFieldValueType.String, 
            defaultValue: string.Empty).SetDisplayOrder(4)},
    };
}
