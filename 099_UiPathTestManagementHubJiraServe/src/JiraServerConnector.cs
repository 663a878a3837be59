/*
 * Describes the Jira Server connector: its identity strings, its ConnectorType and the
 * configuration form it offers. JiraServerConnectorFactory holds one shared instance, and
 * JiraServerConfigurationService fills the fields returned here with saved values, looking them up
 * by the same keys.
 */
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Jira.Connector;
using UiPath.TestManagementHub.JiraServer.Connector.Properties;
using UiPath.TestManagementHub.Jira.Connector.Services;

namespace UiPath.TestManagementHub.JiraServer.Connector;
public class JiraServerConnector : JiraConnectorBase {
    public override string Name => "Jira";

    public override ConnectorType ConnectorType => ConnectorType.Jira;

    public override string DisplayName => "Jira Server";

    public override string Description => "This is a Jira connector for integrating Jira server.";

    /// <summary>
    /// Builds a new dictionary with new field objects on every call, so setting values on one
    /// result leaves later calls untouched; the keys must match those ConvertEntityToFormFields
    /// indexes. Display order runs 0 to 6. Only serverUrl is required; password uses the Password
    /// type and is not visible, defectType is a select that defaults to "None" with options from
    /// JiraConnectorConstants.DefectTypes, and apiKey is visible but not enabled.
    /// </summary>
    public override IReadOnlyDictionary<string, FormFieldDto> GetFormFields() => new Dictionary<string, FormFieldDto> {
        { "serverUrl", new FormFieldDto("serverUrl", Resources.ConfigFormServerUrl, isRequired: true, isVisible: true, isEnabled: true, showInHeader: true, defaultValue: string.Empty).SetDisplayOrder(0)},
        { "webUrl", new FormFieldDto("webUrl", Resources.ConfigFormWebUrl, isRequired: false, isVisible: true, isEnabled: true, showInHeader: false, defaultValue: string.Empty).SetDisplayOrder(1)},
        { "username", new FormFieldDto("username", Resources.ConfigFormUsername, isRequired: false, isVisible: true, isEnabled: true, showInHeader: true, defaultValue: string.Empty).SetDisplayOrder(2)},
        { "password", new FormFieldDto("password", Resources.ConfigFormPassword, isRequired: false, isVisible: false, isEnabled: true, showInHeader: true, defaultValue: string.Empty, type: FormFieldValueType.Password).SetDisplayOrder(3)},
        { "defectType", new FormFieldDto("defectType", Resources.ConfigFormDefectType, isRequired: false, isVisible: true, isEnabled: true, showInHeader: true, defaultValue: "None", type: FormFieldValueType.Select, options: JiraConnectorConstants.DefectTypes).SetDisplayOrder(4)},
        { "projectKey", new FormFieldDto("projectKey", Resources.ConfigFormProjectKey, isRequired: false, isVisible: true, isEnabled: true, showInHeader: true, defaultValue: string.Empty).SetDisplayOrder(5)},
        { "apiKey", new FormFieldDto("apiKey", Resources.ConfigFormApiKey, isRequired: false, isVisible: true, isEnabled: false, showInHeader: false, defaultValue: string.Empty).SetDisplayOrder(6)}
    };
}
