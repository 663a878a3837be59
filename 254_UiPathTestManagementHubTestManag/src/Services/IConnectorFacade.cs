/*
 * Contract for managing connectors: creating, reading, updating and deleting them, and querying
 * the capabilities of one connector or of a project. Create and update return the resulting
 * ConnectorDto, while delete returns nothing.
 */
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Services;

public interface IConnectorFacade
{
    Task<ConnectorDto> CreateAsync(CreateConnector createConnector);

    Task<ConnectorDto> GetByIdAsync(Guid id);

    Task<Capabilities> GetCapabilitiesByIdAsync(Guid id);

    Task<IEnumerable<ConnectorDto>> GetAllByProjectIdAsync(Guid projectId);
    
    Task<ConnectorDto> UpdateAsync(UpdateConnector updateConnector);

    Task DeleteAsync(DeleteConnector deleteConnector);
    
    Task<Capabilities> GetCapabilitiesByProjectIdAsync(Guid projectId);

    /// <summary>
    /// A yes/no check for one CapabilityType across a project.
    /// </summary>
    Task<bool> HasCapabilityByProjectIdAsync(Guid projectId, CapabilityType capabilityType);
}
