/*
 * An event that carries an optional connector requirement id.
 */
namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;

public interface IConnectorRequirementEvent
{
    Guid? ConnectorRequirementId { get; set; }
}
