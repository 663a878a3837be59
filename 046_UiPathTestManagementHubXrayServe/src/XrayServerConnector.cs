/*
 * Describes the Xray Server connector: its type, display name and description, and the six fields
 * of its configuration form. Each field has a localized label and a display order from 0 to 5.
 * XrayServerConfigurationService fills these fields by key when it loads saved settings.
 */
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.XRay.Connector;
using UiPath.TestManagementHub.XrayServer.Connector.Properties;

namespace UiPath.TestManagementHub.XrayServer.Connector
{
    public class XrayServerConnector : XRayConnectorBase
    {
        public override ConnectorType ConnectorType => ConnectorType.XrayServer;

        public override string DisplayName => "Xray Server";

        public override string Description => "This is a Xray connector for integrating Xray on a Jira server.";

        /// <summary>
        /// A new dictionary and new field objects are built on each call, so callers can set values
        /// on them without affecting later calls. The keys must stay in step with the ones
        /// XrayServerConfigurationService reads and writes. Only the password field uses
        /// FormFieldValueType.Password, and it is the only field whose fourth constructor argument
        /// is false.
        /// </summary>
        public override IReadOnlyDictionary<string, FormFieldDto> GetFormFields() => new Dictionary<string, FormFieldDto>
        {
            { "serverUrl", new FormFieldDto("serverUrl", Resources.ConfigFormServerUrl, true, true, true, true, string.Empty, FormFieldValueType.String, null, true).SetDisplayOrder(0) },
            { "webUrl", new FormFieldDto("webUrl", Resources.ConfigFormWebUrl, false, true, true, false, string.Empty, FormFieldValueType.String, null, true).SetDisplayOrder(1) },
            { "username", new FormFieldDto("username", Resources.ConfigFormUsername, false, true, true, true, string.Empty, FormFieldValueType.String, null, true).SetDisplayOrder(2) },
            { "password", new FormFieldDto("password", Resources.ConfigFormPassword, false, false, true, true, string.Empty, FormFieldValueType.Password, null, true).SetDisplayOrder(3) },
            { "projectKey", new FormFieldDto("projectKey", Resources.ConfigFormProjectKey, false, true, true, true, string.Empty, FormFieldValueType.String, null, true).SetDisplayOrder(4) },
            { "apiKey", new FormFieldDto("apiKey", Resources.ConfigFormApiKey, false, true, false, false, string.Empty, FormFieldValueType.String, null, true).SetDisplayOrder(5) }
        };
    }
}
