/*
 * Describes the basic-auth Jira Cloud connector: its identifiers and the configuration form a user
 * fills in. One instance is shared through JiraCloudBasicAuthConnectorFactory, and
 * JiraCloudBasicAuthConfigurationService fills the returned form with stored values.
 */
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Jira.Connector;
using UiPath.TestManagementHub.JiraApi;

namespace UiPath.TestManagementHub.JiraCloud.Connector
{
    public class JiraCloudBasicAuthConnector : JiraConnectorBase
    {
        /// <summary>
        /// Key that ties this connector to its controller's ConnectorType and to its defect command
        /// handler registration.
        /// </summary>
        public override string Name => "JiraCloudBasicAuth";

        public override ConnectorType ConnectorType => ConnectorType.Jira;

        public override string DisplayName => "Jira Cloud";

        public override string Description => "This is a connector for integrating with Jira cloud server through basic authentication.";

        /// <summary>
        /// Returns a new dictionary on every call, so a caller can set values on the fields without
        /// touching another caller's form. The keys must match those
        /// JiraCloudBasicAuthConfigurationService looks up, because a missing key there throws
        /// KeyNotFoundException.
        /// </summary>
        public override IReadOnlyDictionary<string, FormFieldDto> GetFormFields()
        {
            // Display order runs from 0 to 6 in the order listed. The API token is a Password
            // field, and defectType is a Select field with its options taken from
            // JiraConnectorConstants.DefectTypes and a default of None.
            return new Dictionary<string, FormFieldDto>
            {
                ["serverUrl"] = new FormFieldDto("serverUrl", Properties.Resources.ConfigFormServerUrl, true,
                        true, true, true, string.Empty)
                    .SetDisplayOrder(0),
                ["webUrl"] = new FormFieldDto("webUrl", Properties.Resources.ConfigFormWebUrl, false,
                        true, true, false, string.Empty)
                    .SetDisplayOrder(1),
                ["username"] = new FormFieldDto("username", Properties.Resources.ConfigFormUsername, false,
                        true, true, true, string.Empty)
                    .SetDisplayOrder(2),
                ["cloudApiToken"] = new FormFieldDto("cloudApiToken", Properties.Resources.ConfigFormApiToken, false,
                        false, true, true, string.Empty, FormFieldValueType.Password)
                    .SetDisplayOrder(3),
                ["defectType"] = new FormFieldDto("defectType", Properties.Resources.ConfigFormDefectType, false,
                        true, true, true, "None", FormFieldValueType.Select,
                        JiraConnectorConstants.DefectTypes)
                    .SetDisplayOrder(4),
                ["projectKey"] = new FormFieldDto("projectKey", Properties.Resources.ConfigFormProjectKey, false,
                        true, true, true, string.Empty)
                    .SetDisplayOrder(5),
                ["apiKey"] = new FormFieldDto("apiKey", Properties.Resources.ConfigFormApiKey, false,
                        true, false, false, string.Empty)
                    .SetDisplayOrder(6),
            };
        }
    }
}
