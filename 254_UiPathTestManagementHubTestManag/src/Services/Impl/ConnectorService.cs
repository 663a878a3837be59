/*
 * Manages connector records that belong to projects: creating, renaming, changing sync
 * capabilities and deleting them, and querying them by project, type and capability. The create,
 * update and delete hooks overridden here validate before the write and publish a matching event
 * after it, taking event data from the incoming command. Names must be unique within a project,
 * and only one connector per project may sync defects. Breaking the defect rule while a connection
 * is first being configured deletes that connector before the change is refused. Capability
 * queries build one filtered query per project and then either project it to DTOs or ask whether
 * any row matches.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using UiPath.Scheduler.Core.Extensions;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    [UnitOfWork]
    public class ConnectorService : BaseEntityWithIdService<TestManagementDbContext, ConnectorEntity, ConnectorDto>, IConnectorService
    {
        public ConnectorService(IDbContextProvider<TestManagementDbContext> dbContextProvider, IServiceUtilities<ConnectorService> serviceUtilities) : base(dbContextProvider, serviceUtilities) { }

        protected override string ErrorMessageNotFound => ErrorCodes.NotFound_Connector;

        /// <summary>
        /// Rejects a second connector with the same name in the same project before the entity is
        /// stored. The lookup compares name and project id only, so the same name in a different
        /// project is accepted.
        /// </summary>
        protected override async Task OnBeforeCreate(ConnectorEntity entity, ICommand command)
        {
            var createConnector = command as CreateConnector;

            var nameValidator = await GetQueryable().Where(x => x.Name == createConnector.Name &&
            x.ProjectId == createConnector.ProjectId).FirstOrDefaultAsync(CancellationToken);

            if (nameValidator != null)
            {
                // The dictionary carries the offending parameter name and its value, so the error
                // can say which field clashed.
                throw new CustomDuplicateUniqueConstraintException(ErrorCodes.Validation_Connector_Name_Duplicated_For_Project, new Dictionary<string, object>
                {
                    {"parameter", nameof(createConnector.Name)},
                    {"value", createConnector.Name}
                });
            }
        }

        public async Task<ConnectorDto> CreateAsync(CreateConnector createConnector)
        {
            var entity = await CreateEntityAsync(createConnector);
            return MapToDto(entity);
        }

        protected override Task OnAfterCreate(ConnectorEntity entity, ICommand command)
        {
            // The event is filled from the create command and given the new entity's id, which is
            // only known once the entity exists.
            return PublishFromAsync<ConnectorCreated>(command, e => e.Id = entity.Id);
        }

        protected override Task OnBeforeDelete(ConnectorEntity entity, ICommand command)
        {
            // The type is copied onto the command while the entity is still loaded, because
            // OnAfterDelete reads it from the command to fill the ConnectorDeleted event.
            if (command is DeleteConnector deleteConnector)
                deleteConnector.Type = entity.Type;

            return base.OnBeforeDelete(entity, command);
        }

        public Task DeleteAsync(DeleteConnector deleteConnector)
            => DeleteEntityAsync(deleteConnector, deleteConnector.Id);

        protected override Task OnAfterDelete(ConnectorEntity entity, ICommand command)
        {
            return PublishFromAsync<ConnectorDeleted>(command, e => e.Type = ((DeleteConnector)command).Type);
        }

        /// <summary>
        /// Narrows the capability query to the listed connector types. An empty connectorTypes
        /// array matches no connector at all.
        /// </summary>
        public async Task<IEnumerable<ConnectorDto>> GetWithCapabilityForProjectOfType(CapabilityType capabilityType, Guid projectId, params string[] connectorTypes)
        {
            var connectors = GetWithCapabilityForProjectQuery(capabilityType, projectId).Where(c => connectorTypes.Contains(c.Type));

            // ProjectTo turns the mapping into part of the database query, so DTOs are built from
            // the selected columns instead of loaded entities.
            return await _mapper.ProjectTo<ConnectorDto>(connectors).ToListAsync(CancellationToken);
        }

        public async Task<IEnumerable<ConnectorDto>> GetWithCapabilityForProject(CapabilityType capabilityType, Guid projectId)
        {
            var connectors = GetWithCapabilityForProjectQuery(capabilityType, projectId);

            return await _mapper.ProjectTo<ConnectorDto>(connectors).ToListAsync(CancellationToken);
        }

        /// <summary>
        /// Returns an unexecuted query: the project's connectors, filtered by the flag that matches
        /// capabilityType. For example, Defect keeps only rows with SyncDefects true. A value not
        /// handled by the switch falls to default and returns every connector of the project
        /// unfiltered.
        /// </summary>
        private IQueryable<ConnectorEntity> GetWithCapabilityForProjectQuery(CapabilityType capabilityType, Guid projectId)
        {
            var connectors = GetQueryable().Where(c => c.ProjectId == projectId);

            switch (capabilityType)
            {
                case CapabilityType.Requirement:
                    connectors = connectors.Where(c => c.SyncRequirements);
                    break;
                case CapabilityType.Defect:
                    connectors = connectors.Where(c => c.SyncDefects);
                    break;
                case CapabilityType.TestCase:
                    connectors = connectors.Where(c => c.SyncTestCases);
                    break;
                case CapabilityType.Execution:
                    connectors = connectors.Where(c => c.SyncExecutions);
                    break;
                default:
                    break;
            }

            return connectors;
        }

        public async Task<IEnumerable<ConnectorDto>> GetAllByProjectIdAsync(Guid projectId)
        {
            // Results are ordered by name. ValidateSingleDefectConnectionPerProject also relies on
            // this method to load the whole project.
            var connectors = await GetQueryable().Where(c => c.ProjectId == projectId).OrderBy(connector => connector.Name)
                .ToListAsync(CancellationToken);

            return _mapper.Map<IEnumerable<ConnectorDto>>(connectors);
        }

        public async Task<IEnumerable<ConnectorDto>> GetAllByTypeAsync(string type)
        {
            // Filters only by type, with no project condition in this query.
            var connectors = await GetQueryable().Where(c => c.Type == type).ToListAsync(CancellationToken);

            return _mapper.Map<IEnumerable<ConnectorDto>>(connectors);
        }

        public Task<ConnectorDto> GetByIdAsync(Guid id) => GetEntityAsDtoByIdAsync(id);

        public async Task<Capabilities> GetCapabilitiesByIdAsync(Guid id)
        {
            // The capability flags come from the entity-to-DTO mapping, not from reading entity
            // columns here.
            var entity = await FindEntityByIdAsync(id);

            return _mapper.Map<ConnectorDto>(entity).Capabilities;
        }

        /// <summary>
        /// The check depends on which update command arrives. A rename checks that the name is
        /// unique, and a capability change checks the single-defect rule. Any other command passes
        /// unchecked.
        /// </summary>
        protected override async Task OnBeforeUpdate(ConnectorEntity entity, ICommand command)
        {
            var gUpdateCommand = command;

            switch (gUpdateCommand)
            {
                case UpdateConnector updateConnector:
                    // The entity's own id is excluded, so saving a connector under its current
                    // name is not treated as a duplicate. The project is taken from the stored
                    // entity, not from the command.
                    var nameValidator = await GetQueryable().Where(x => x.Name == updateConnector.Name && x.ProjectId == entity.ProjectId && x.Id != entity.Id).FirstOrDefaultAsync(CancellationToken);

                    if (nameValidator != null)
                    {
                        throw new CustomDuplicateUniqueConstraintException(ErrorCodes.Validation_Connector_Name_Duplicated_For_Project, new Dictionary<string, object>
                    {
                        { "parameter", nameof(updateConnector.Name) },
                        { "value", updateConnector.Name }
                    });
                    }
                    break;
                case UpdateConnectorCapabilities updateCapabilities:
                    // Only switching defect sync on is checked, since switching it off cannot
                    // produce a second defect connector.
                    if(updateCapabilities.SyncDefects)
                    {
                        await ValidateSingleDefectConnectionPerProject(entity, updateCapabilities);
                    }
                    break;
                default:
                    break;
            }
        }

        public async Task<ConnectorDto> UpdateAsync(UpdateConnector updateConnector)
        {
            var entity = await UpdateEntityAsync(updateConnector, updateConnector.Id);

            return MapToDto(entity);
        }

        public async Task UpdateConnectorCapabilitiesAsync(UpdateConnectorCapabilities updateCapabilities)
        {
            var entity = await UpdateEntityAsync(updateCapabilities, updateCapabilities.Id);

            MapToDto(entity);
        }

        /// <summary>
        /// Each update command type publishes its own event. Any other command falls through to the
        /// base behaviour.
        /// </summary>
        protected override Task OnAfterUpdate(ConnectorEntity entity, ICommand command)
        {
            switch (command)
            {
                case UpdateConnector:
                    return PublishFromAsync<ConnectorUpdated>(command);
                case UpdateConnectorCapabilities:
                    return PublishFromAsync<ConnectorCapabilitiesUpdated>(command);
            }

            return base.OnAfterUpdate(entity, command);
        }

        /// <summary>
        /// Loads every connector of the project and looks for one other than this entity that
        /// already syncs defects. Example: a project holds A with defects on and B with defects
        /// off. Enabling defects on B finds A and goes on to HandleInvalidOperation. Re-enabling
        /// defects on A finds nothing, because A itself is excluded.
        /// </summary>
        private async Task ValidateSingleDefectConnectionPerProject(ConnectorEntity entity, UpdateConnectorCapabilities updateCapabilities)
        {
            var connectionsPerProject = await GetAllByProjectIdAsync(entity.ProjectId);

            var defectConnectionExists = connectionsPerProject.Any(x => x.Id != entity.Id && x.Capabilities.SyncDefects);

            if (defectConnectionExists)
            {
                await HandleInvalidOperation(entity, updateCapabilities);
            }
        }

        /// <summary>
        /// In OnCreateConfiguration mode the connector being configured is deleted, the deletion is
        /// committed, and the change is refused. In OnUpdateConfiguration mode the change is
        /// refused and the connector is kept. Any other mode returns without an error, so the
        /// update goes ahead.
        /// </summary>
        private async Task HandleInvalidOperation(ConnectorEntity entity, UpdateConnectorCapabilities updateCapabilities)
        {
            if (updateCapabilities.UpdateMode == UpdateMode.OnCreateConfiguration)
            {
                // The delete command reuses the update's correlation id, so the resulting delete
                // is tied to the same operation.
                var deleteCommand = new DeleteConnector
                {
                    Id = entity.Id,
                    Type = entity.Type,
                    CorrelationId = updateCapabilities.CorrelationId
                };

                await DeleteAsync(deleteCommand);
                // the update's unit of work holds the removal: completed here, so that the refusal
                // below does not roll it back
                await _serviceUtilities.UnitOfWorkProvider.Current.CompleteAsync(CancellationToken);

                throw new CustomInvalidOperationException(Common.Exceptions.ApplicationErrorCode.InvalidOperation, ErrorCodes.Validation_Connector_Single_Defect_Connection_Per_Project_Create);
            }
            else if (updateCapabilities.UpdateMode == UpdateMode.OnUpdateConfiguration)
            {
                throw new CustomInvalidOperationException(Common.Exceptions.ApplicationErrorCode.InvalidOperation, ErrorCodes.Validation_Connector_Single_Defect_Connection_Per_Project_Update);
            }
        }

        /// <summary>
        /// Each flag is true when any connector of the project has it on, so the result is the
        /// union of all connectors' capabilities. Building it takes four separate queries over the
        /// same filter.
        /// </summary>
        public async Task<Capabilities> GetCapabilitiesByProjectIdAsync(Guid projectId)
        {
            var connectors = GetQueryable().Where(c => c.ProjectId == projectId);

            var capabilities = new Capabilities()
            {
                SyncDefects = await connectors.AnyAsync(c => c.SyncDefects, CancellationToken),
                SyncExecutions = await connectors.AnyAsync(c => c.SyncExecutions, CancellationToken),
                SyncRequirements = await connectors.AnyAsync(c => c.SyncRequirements, CancellationToken),
                SyncTestCases = await connectors.AnyAsync(c => c.SyncTestCases, CancellationToken),
            };

            return capabilities;
        }

        public async Task<bool> HasCapabilityByProjectIdAsync(Guid projectId, CapabilityType capabilityType)
        {
            var connectors = GetQueryable().Where(c => c.ProjectId == projectId);

            // Only the requested flag is queried. A capability type not listed yields false
            // without touching the database.
            var capabilities = capabilityType switch
            {
                CapabilityType.Defect => await connectors.AnyAsync(c => c.SyncDefects, CancellationToken),
                CapabilityType.Requirement => await connectors.AnyAsync(c => c.SyncRequirements, CancellationToken),
                CapabilityType.TestCase => await connectors.AnyAsync(c => c.SyncTestCases, CancellationToken),
                CapabilityType.Execution => await connectors.AnyAsync(c => c.SyncExecutions, CancellationToken),
                _ => false
            };

            return capabilities;
        }

        public bool IsSapConnectorPresentInCurrentProject()
        {
            // The project comes from the current operation context rather than a parameter. The
            // query runs synchronously, and the method returns true when at least one Sap
            // connector id is found.
            var connectors = GetQueryable<ConnectorEntity>()
                       .Where(con => con.Type == Common.Enums.ConnectorType.Sap.ToString() && con.ProjectId == _operationContextAccessor.OperationContext.ProjectId)
                       .Select(connector => connector.Id)
                       .Distinct()
                       .ToList();

            return !connectors.IsNullOrEmpty();
        }
    }
}
