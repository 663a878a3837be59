/*
 * Wraps the connector service with checks and enrichment from the loaded connector modules.
 * Creation first rejects deleted projects and connector types that are not loaded, then copies the
 * loaded type's capabilities onto the command before persisting. Results of create and list by
 * project get their Type filled from the module loader. The other operations pass straight through
 * to the service.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public class ConnectorFacade : IConnectorFacade
    {
        private readonly IConnectorService _connectorService;
        private readonly IConnectorModuleLoaderService _connectorModuleLoaderService;
        private readonly IProjectStatusProvider _projectStatusProvider;

        public ConnectorFacade(IConnectorService connectorService, IConnectorModuleLoaderService connectorModuleLoaderService, IProjectStatusProvider projectStatusProvider)
        {
            // Null dependencies fail here at construction rather than on the first call that uses
            // them.
            _connectorService = connectorService ?? throw new ArgumentNullException(nameof(connectorService));
            _connectorModuleLoaderService = connectorModuleLoaderService ?? throw new ArgumentNullException(nameof(connectorModuleLoaderService));
            _projectStatusProvider = projectStatusProvider ?? throw new ArgumentNullException(nameof(projectStatusProvider));
        }

        public async Task<ConnectorDto> CreateAsync(CreateConnector createConnector)
        {
            // A deleted project is reported as not found, carrying the project id as the "id"
            // detail.
            var isProjectDeleted = await _projectStatusProvider.IsProjectDeleted(createConnector.ProjectId);
            if (isProjectDeleted)
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.ResourceNotFound_Project,
                    string.Format(ErrorCodes.NotFound_Project_WithId, createConnector.ProjectId),
                    new KeyValuePair<string, object>("id", createConnector.ProjectId));
            }

            var connectorTypes = _connectorModuleLoaderService.GetLoadedConnectorTypes();
            // Names are compared with ordinal, case-sensitive equality, so a requested type "jira"
            // does not match a loaded type named "Jira".
            if (!connectorTypes.Any(connectorType => connectorType.Name == createConnector.Type))
            {
                throw new ArgumentException("The connector type '" + createConnector.Type + "' is not loaded or doesn't exist.", nameof(createConnector));
            }
            // When several loaded types share a name, the first one listed is used.
            var connector = connectorTypes.First(connectorType => connectorType.Name == createConnector.Type);

            // Any capabilities the caller put on the command are overwritten, so stored
            // capabilities always come from the loaded connector type.
            createConnector.Capabilities = connector.Capabilities;
            var createdDto = await _connectorService.CreateAsync(createConnector);
            return LoadConnectorTypeDto(createdDto);
        }

        public async Task DeleteAsync(DeleteConnector deleteConnector)
            => await _connectorService.DeleteAsync(deleteConnector);

        public async Task<IEnumerable<ConnectorDto>> GetAllByProjectIdAsync(Guid projectId)
        {
            var connectors = await _connectorService.GetAllByProjectIdAsync(projectId);
            // LoadConnectorTypeDto changes each DTO in place, so its return value can be ignored
            // here.
            foreach (var connector in connectors)
            {
                LoadConnectorTypeDto(connector);
            }
            return connectors;
        }

        /// <summary>
        /// Results from here and from UpdateAsync are returned as the service gives them, without
        /// the Type lookup that create and list apply.
        /// </summary>
        public Task<ConnectorDto> GetByIdAsync(Guid id)
            => _connectorService.GetByIdAsync(id);

        public Task<UiPath.TestManagementHub.Connectors.ConnectorContract.Capabilities> GetCapabilitiesByIdAsync(Guid id)
            => _connectorService.GetCapabilitiesByIdAsync(id);

        public Task<UiPath.TestManagementHub.Connectors.ConnectorContract.Capabilities> GetCapabilitiesByProjectIdAsync(Guid projectId)
            => _connectorService.GetCapabilitiesByProjectIdAsync(projectId);

        public Task<bool> HasCapabilityByProjectIdAsync(Guid projectId, UiPath.TestManagementHub.Connectors.ConnectorContract.CapabilityType capabilityType)
            => _connectorService.HasCapabilityByProjectIdAsync(projectId, capabilityType);

        public Task<ConnectorDto> UpdateAsync(UpdateConnector updateConnector)
            => _connectorService.UpdateAsync(updateConnector);

        /// <summary>
        /// Resolves the type by the stored TypeAsString and sets it on the given instance,
        /// returning that same instance.
        /// </summary>
        private ConnectorDto LoadConnectorTypeDto(ConnectorDto connector)
        {
            connector.Type = _connectorModuleLoaderService.GetConnectorTypeDtoByType(connector.TypeAsString);
            return connector;
        }
    }
}
