/*
 * Declares the connector operations that services depend on: creating, reading, updating and
 * deleting connectors, looking them up by project, type or capability, and changing or querying
 * capabilities. Writes take command objects such as CreateConnector, UpdateConnector and
 * UpdateConnectorCapabilities, while reads return ConnectorDto values or Capabilities.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

/// <summary>
/// Abstraction for the service logic needed to connect to the ALM connectors.
/// </summary>
public interface IConnectorService
{
    Task<ConnectorDto> CreateAsync(CreateConnector createConnector);
    Task<ConnectorDto> GetByIdAsync(Guid id);
    Task<Capabilities> GetCapabilitiesByIdAsync(Guid id);
    Task<IEnumerable<ConnectorDto>> GetAllByProjectIdAsync(Guid projectId);
    Task<IEnumerable<ConnectorDto>> GetAllByTypeAsync(string type);
    /// <summary>
    /// Because of params, callers can list any number of connector types, or none at all.
    /// </summary>
    Task<IEnumerable<ConnectorDto>> GetWithCapabilityForProjectOfType(CapabilityType capabilityType, Guid projectId, params string[] connectorTypes);
    Task<IEnumerable<ConnectorDto>> GetWithCapabilityForProject(CapabilityType capabilityType, Guid projectId);
    Task<ConnectorDto> UpdateAsync(UpdateConnector updateConnector);
    Task DeleteAsync(DeleteConnector deleteConnector);
    Task UpdateConnectorCapabilitiesAsync(UpdateConnectorCapabilities updateCapabilities);
    Task<Capabilities> GetCapabilitiesByProjectIdAsync(Guid projectId);
    Task<bool> HasCapabilityByProjectIdAsync(Guid projectId, CapabilityType capabilityType);
    /// <summary>
    /// Unlike the other lookups, this one is synchronous and takes no project id.
    /// </summary>
    bool IsSapConnectorPresentInCurrentProject();
}
