using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;

/// <summary>
/// Removes the local copy with this connector id, after its hub entity was deleted or unlinked.
/// </summary>
public class DeleteConnectorEntity : CommandBase
{
    public Guid Id { get; set; }
}
