using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;

/// <summary>
/// A new ServiceNow connection for a hub project (from ConnectorCreated and the default form).
/// </summary>
public class CreateServiceNowConnection : BaseProjectAwareCommand
{
    public Guid Id { get; set; }

    public string ServerUrl { get; set; }

    public string UserName { get; set; }

    public string Password { get; set; }

    public string DefectType { get; set; }

    public string Token { get; set; }
}
