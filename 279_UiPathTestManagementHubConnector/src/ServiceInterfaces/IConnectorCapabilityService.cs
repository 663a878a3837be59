using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;

/// <summary>
/// Answers which connections support a given capability.
/// </summary>
public interface IConnectorCapabilityService
{
    /// <summary>
    /// Check if the connection has the <paramref name="type"/> capability.
    /// </summary>
    Task<bool> CheckConnectionCapabilityAsync(Guid connectionId, CapabilityType type);

    /// <summary>
    /// Get connectors that have <paramref name="capabilityType"/> capability.
    /// </summary>
    Task<IEnumerable<Guid>> GetAllConnectorIdsWithCapabilityAsync(CapabilityType capabilityType, Guid projectId, string connectorType);
}
