/*
 * Answers capability questions by reading connector data through the connector service. One method
 * loads a connection by id and reports whether its capability flags allow syncing the requested
 * kind of item. The other lists the ids of connectors in a project that have a given capability
 * and match one connector type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using ConnectorContractCapabilityType = UiPath.TestManagementHub.Connectors.ConnectorContract.CapabilityType;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public class ConnectorCapabilityService : IConnectorCapabilityService
{
    private readonly IConnectorService _connectorService;

    public ConnectorCapabilityService(IConnectorService connectorService)
    {
        _connectorService = connectorService;
    }

    public async Task<bool> CheckConnectionCapabilityAsync(Guid connectionId, ConnectorContractCapabilityType type)
    {
        var connection = await _connectorService.GetByIdAsync(connectionId);
        // An unknown connection id yields false rather than an exception, so callers see a missing
        // connection as lacking every capability.
        if (connection is null)
        {
            return false;
        }

        var capabilities = connection.Capabilities;
        // Each capability type maps to exactly one sync flag, and any other enum value returns
        // false.
        return type switch
        {
            ConnectorContractCapabilityType.Requirement => capabilities.SyncRequirements,
            ConnectorContractCapabilityType.Defect => capabilities.SyncDefects,
            ConnectorContractCapabilityType.TestCase => capabilities.SyncTestCases,
            ConnectorContractCapabilityType.Execution => capabilities.SyncExecutions,
            _ => false
        };
    }

    public async Task<IEnumerable<Guid>> GetAllConnectorIdsWithCapabilityAsync(ConnectorContractCapabilityType capabilityType, Guid projectId, string connectorType)
    {
        // The single connector type is wrapped in a one-element array to fit the service's
        // multi-type filter.
        var connectors = await _connectorService.GetWithCapabilityForProjectOfType(capabilityType, projectId, new[] { connectorType });
        // Select is deferred, so the ids are projected only when the caller enumerates the result.
        return connectors.Select(c => c.Id);
    }
}
