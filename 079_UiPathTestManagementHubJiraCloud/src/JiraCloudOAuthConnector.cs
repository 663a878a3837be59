using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Jira.Connector;

namespace UiPath.TestManagementHub.JiraCloudOAuth.Connector;

/// <summary>
/// Jira Cloud connector that signs in through OAuth: the form asks for the site's web URL, the
/// API address and the credentials come from the authorization. Its Name is the key of the
/// command handler and the controllers' ConnectorType.
/// </summary>
public class JiraCloudOAuthConnector : JiraConnectorBase
{
    public override string Name => "JiraCloudOAuth";

    public override ConnectorType ConnectorType => ConnectorType.Jira;

    public override string DisplayName => "Jira Cloud (OAuth)";

    public override string Description => "This is a connector for integrating with Jira cloud through OAuth authorization.";

    public override IReadOnlyDictionary<string, FormFieldDto> GetFormFields() => new Dictionary<string, FormFieldDto>
    {
        ["webUrl"] = new FormFieldDto("webUrl", "Web URL", true, true, true, true, string.Empty).SetDisplayOrder(0),
        ["defectType"] = new FormFieldDto("defectType", "Defect Type", false, true, true, true, "None", FormFieldValueType.Select,
            JiraConnectorConstants.DefectTypes).SetDisplayOrder(1),
        ["projectKey"] = new FormFieldDto("projectKey", "Project Key", false, true, true, true, string.Empty).SetDisplayOrder(2),
        ["apiKey"] = new FormFieldDto("apiKey", "API Key", false, true, false, false, string.Empty).SetDisplayOrder(3),
    };
}
