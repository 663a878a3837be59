using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;

namespace UiPath.TestManagementHub.Jira.Connector;

/// <summary>
/// What the Jira connectors (server and cloud) share: they sync requirements and defects, and the
/// default configuration is their form fields in display order. Each flavour gives its name, type,
/// texts and form fields.
/// </summary>
public abstract class JiraConnectorBase : ConnectorPlugin
{
    /// <summary>
    /// No icon ships with this part.
    /// </summary>
    public override string Image => string.Empty;

    public override Capabilities GetDefaultCapabilities() => new Capabilities
    {
        SyncRequirements = true,
        SyncDefects = true
    };

    public override IEnumerable<FormFieldDto> GetDefaultConfiguration() =>
        GetFormFields().Values.OrderBy(f => f.DisplayOrder);

    public abstract IReadOnlyDictionary<string, FormFieldDto> GetFormFields();
}
