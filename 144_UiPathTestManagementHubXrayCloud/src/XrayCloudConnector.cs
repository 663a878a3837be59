/*
 * Describes the Xray Cloud connector: its type, its display name, its description and an
 * eight-field configuration form. Field labels come from the Resources strings. The configuration
 * service copies stored entity values into this form by key, so the keys here and there must stay
 * identical.
 */
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.XrayCloud.Connector.Properties;
using UiPath.TestManagementHub.XRay.Connector;

namespace UiPath.TestManagementHub.XrayCloud.Connector;

public class XrayCloudConnector : XRayConnectorBase
{
    public override ConnectorType ConnectorType => ConnectorType.XrayCloud;

    public override string DisplayName => "Xray Cloud";

    public override string Description =>
        "This is an Xray connector for integrating Xray on Jira Cloud.";

    /// <summary>
    /// Each call builds fresh FormFieldDto objects, and each one is keyed by the same name it
    /// carries, so callers can write fields["clientSecret"]. Display order follows the listing from
    /// 0 to 7. Only cloudApiToken and clientSecret use the Password value type, and these match the
    /// two values that the configuration service decrypts and encrypts.
    /// </summary>
    public override IReadOnlyDictionary<string, FormFieldDto> GetFormFields() => new Dictionary<string, FormFieldDto>
        {
            { "serverUrl", new FormFieldDto("serverUrl", Resources.ConfigFormServerUrl, true, true, true, true, string.Empty, FormFieldValueType.String, null, true)
                .SetDisplayOrder(0)
            },
            { "webUrl", new FormFieldDto("webUrl", Resources.ConfigFormWebUrl, false, true, true, false, string.Empty, FormFieldValueType.String, null, true).SetDisplayOrder(1) },
            { "username", new FormFieldDto("username", Resources.ConfigFormUsername, false, true, true, true, string.Empty, FormFieldValueType.String, null, true)
                .SetDisplayOrder(2)
            },
            { "cloudApiToken", new FormFieldDto("cloudApiToken", Resources.ConfigFormApiToken, false, false, true, true, string.Empty, FormFieldValueType.Password, null, true)
                .SetDisplayOrder(3)
            },
            { "clientId", new FormFieldDto("clientId", Resources.ConfigFormClientId, false, false, true, true, string.Empty, FormFieldValueType.String, null, true)
                .SetDisplayOrder(4)
            },
            { "clientSecret", new FormFieldDto("clientSecret", Resources.ConfigFormClientSecret, false, false, true, true, string.Empty, FormFieldValueType.Password, null, true)
                .SetDisplayOrder(5)
            },
            { "projectKey", new FormFieldDto("projectKey", Resources.ConfigFormProjectKey, false, true, true, true, string.Empty, FormFieldValueType.String, null, true)
                .SetDisplayOrder(6)
            },
            { "apiKey", new FormFieldDto("apiKey", Resources.ConfigFormApiKey, false, true, false, false, string.Empty, FormFieldValueType.String, null, true)
                .SetDisplayOrder(7)
            },
        };
}
