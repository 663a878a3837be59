/*
 * Keeps local records that link qTest requirements to test-management requirements for each
 * connection, and publishes a service-bus event for each create, update and delete. The
 * token-based methods first resolve the connection, then find the local record by connection id,
 * test-management project id and qTest id. SyncQtestRequirementAsync reads the requirement from
 * the qTest API and creates or updates it only when its Type field value is one of the
 * connection's configured requirement types. A new record starts with an empty TmRequirementId,
 * which UpdateTmRequirementIdAsync sets later.
 */
using AutoMapper;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.WebApiCommon.Service;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Qtest.Api;
using UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Domain;
using UiPath.TestManagementHub.Qtest.Connector.Extensions;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Persistence;

namespace UiPath.TestManagementHub.Qtest.Connector.Services.Impl;

[UnitOfWork(false, "Deleted synced Requirements are recreated on resync test fails")]
public class QtestRequirementService 
    : BaseEntityWithIdService<QtestConnectorDbContext, QtestRequirementEntity, QtestRequirementDto>
    , IQtestRequirementService
{
    private readonly IQtestApiClientFactory _clientFactory;
    private readonly IQtestConnectionService _qtestConnectionService;

    public QtestRequirementService(
        IDbContextProvider<QtestConnectorDbContext> dbContextProvider,
        IServiceUtilities<QtestRequirementService> serviceUtilities,
        IQtestConnectionService qtestConnectionService,
        IQtestApiClientFactory clientFactory
        ) : base(dbContextProvider, serviceUtilities)
    {
        _qtestConnectionService = qtestConnectionService ?? throw new ArgumentNullException(nameof(qtestConnectionService));
        _clientFactory = clientFactory ?? throw new ArgumentNullException(nameof(clientFactory));
    }

    public async Task<QtestRequirementDto> GetQtestRequirementByTmRequirementIdAsync(Guid tmRequirementId)
    {
        var reqEntity = await GetQtestRequirementEntityByTmRequirementIdAsync(tmRequirementId);
        return _mapper.Map<QtestRequirementDto>(reqEntity);
    }

    public async Task<IEnumerable<QtestRequirementDto>> GetQtestRequirementsByTmRequirementIdsAsync(IEnumerable<Guid> tmRequirementIds)
    {
        // EF Core turns the Contains call into an SQL IN filter, so an empty id collection gives
        // an empty list.
        var requirements = GetQueryable().Where(req => tmRequirementIds.Contains(req.TmRequirementId));
        // ProjectTo puts the DTO mapping into the query, so the database returns only the columns
        // the DTO needs.
        var result = await _mapper
            .ProjectTo<QtestRequirementDto>(requirements)
            .ToListAsync(_operationContextAccessor.CancellationToken);
        return result;
    }

    public async Task<QtestRequirementDto> CreateQtestRequirementAsync(
        string connectionToken,
        RequirementDto requirement)
    {
        // The insert and the publish below run inside this unit of work, which ends with
        // CompleteAsync; an exception before that leaves the unit of work uncompleted when it is
        // disposed.
        using var uow = CreateTransactionUow();
        var connector = await _qtestConnectionService.GetQtestConnectionEntityByTokenAsync(connectionToken, true);
        
        var command = new CreateQtestRequirement
        {
            CorrelationId = Guid.NewGuid(),
            ConnectionId = connector.Id,
            QtestId = requirement.Id,
            TmRequirementId = Guid.Empty,
            TmProjectId = connector.TmProjectId,
            QtestRequirementUrl = requirement.WebUrl
        };
        var entity = await CreateEntityAsync(command);

        // The event carries the new local entity id and reuses the command's correlation id, so a
        // handler can tie its reply to this record.
        var requirementCreated = new ConnectorRequirementCreated()
        {
            CorrelationId = command.CorrelationId,
            ProjectId = command.TmProjectId,
            Name = requirement.Name,
            Description = requirement.Description,
            ForeignReference = requirement.WebUrl,
            ConnectorRequirementId = entity.Id
        };

        await _simpleServiceBus.Publish(requirementCreated);
        await uow.CompleteAsync(CancellationToken);
        
        return _mapper.Map<QtestRequirementDto>(entity);
    }
    
    public async Task<QtestRequirementDto> CreateOrUpdateQtestRequirementAsync(
        string connectionToken,
        RequirementDto requirement)
    {
        var connector = await _qtestConnectionService.GetQtestConnectionEntityByTokenAsync(connectionToken, true);
        // SingleOrDefault returns null when no record matches and throws if more than one record
        // has the same connection, project and qTest id.
        var entity = await GetQtestRequirementEntityByConnectionProjectQtestId(connector.Id, connector.TmProjectId, requirement.Id);

        if (entity == null)
        {
            // The create path resolves the connection from the token a second time and starts its
            // own unit of work.
            return await CreateQtestRequirementAsync(connectionToken, requirement);
        }

        // No local field changes on update; only the event is sent, and Id can still be Guid.Empty
        // if the test-management id was never stored.
        var requirementUpdated = new ConnectorRequirementUpdated()
        {
            Id = entity.TmRequirementId,
            CorrelationId = _operationContextAccessor.OperationContext.CorrelationId,
            ProjectId = connector.TmProjectId,
            Name = requirement.Name,
            Description = requirement.Description,
            ForeignReference = requirement.WebUrl,
            ConnectorRequirementId = entity.Id
        };

        await _simpleServiceBus.Publish(requirementUpdated);
        
        return _mapper.Map<QtestRequirementDto>(entity);
    }

    public async Task SyncQtestRequirementAsync(
        string connectionToken,
        int qtestProjectId,
        int qtestRequirementId)
    {
        var connector = await _qtestConnectionService.GetQtestConnectionEntityByTokenAsync(connectionToken, true);

        var syncRequirements = connector.RequirementTypes.ToRequirementTypesObject();
        // Stops only when the project differs and types are configured. With no types configured
        // it continues, but the check further down can then never match, so nothing is created.
        // Example: a connection project of "12" and an incoming project of 13 with types
        // configured returns here.
        if (connector.ProjectId.ToInt() != qtestProjectId && syncRequirements.Any())
            return;

        // This builds a client synchronously, despite the Async suffix in its name.
        var client = GetClientForConnectionAsync(connector);
        var req = await client.GetRequirement(qtestProjectId, qtestRequirementId);
        if (req == null)
        {
            return;
        }
        
        var items = await client.GetProjectFields(qtestProjectId, "requirements");
        // Single throws if the project has no field labelled "Type" or has more than one.
        FieldDto filter = items.Single(x => x.Label.Equals("Type"));

        // Example: if the Type field has Id 5 and the requirement has a property with FieldId 5
        // and FieldValue "3", a configured type with Id 3 leads to a create or update.
        if (req.Properties.Any(x => x.FieldId == filter.Id &&
                                    syncRequirements.Any(r => r.Id == x.FieldValue.ToInt())))
            await CreateOrUpdateQtestRequirementAsync(connectionToken, req);
    }

     private IQtestApiClient GetClientForConnectionAsync(QtestConnectionEntity connector)
    {
        // A new client is built from the connection's mapped settings on each call; no client is
        // cached.
        var connectionConfig = _mapper.Map<QtestConfiguration>(connector);
        return _clientFactory.CreateClient(connectionConfig);
    }

    public async Task DeleteQtestRequirementAsync(string connectionToken, int qtestProjectId, int qtestRequirementId)
    {
        // Null means the project differs from the connection's project or no record exists; either
        // way nothing is deleted and no event is sent.
        var req = await GetQtestRequirementEntity(connectionToken, qtestProjectId, qtestRequirementId);

        if (req == null)
        {
            return;
        }

        // The local record is removed before the event is published, and the event still carries
        // both ids taken from the loaded entity.
        await DeleteQtestRequirementAsync(req.Id);

        var requirementDeleted = new ConnectorRequirementDeleted
        {
            ConnectorRequirementId = req.Id,
            Id = req.TmRequirementId
        };
        
        await _simpleServiceBus.Publish(requirementDeleted);
    }

    public Task DeleteQtestRequirementAsync(Guid id)
    {
        return DeleteEntityAsync(null, id, false);
    }

    public async Task DeleteByConnectionIdAsync(Guid connectionId)
    {
        // All records for the connection are loaded first; if there are none, the method returns
        // without publishing an event.
        var requirementsToDelete = await GetQueryable().Where(x => x.ConnectionId == connectionId).ToListAsync(_operationContextAccessor.CancellationToken);
        if (!requirementsToDelete.Any())
        {
            return;
        }
        var dbContext = GetDbContext();
        // This removes the rows through the context and saves them here, then sends one event
        // listing every linked test-management id, which can include Guid.Empty for records that
        // were never linked.
        dbContext.Requirements.RemoveRange(requirementsToDelete);
        await dbContext.SaveChangesAsync(_operationContextAccessor.CancellationToken);

        var deleteRequirementsEvent = new ConnectorRequirementsDeleted
        {
            Ids = requirementsToDelete.Select(x => x.TmRequirementId)
        };

        await _simpleServiceBus.Publish(deleteRequirementsEvent);
    }

    public async Task<QtestRequirementDto> UpdateTmRequirementIdAsync(Guid qtestConnectorRequirementId, Guid tmRequirementId)
    {
        using var uow = CreateTransactionUow();
        
        var entity = await FindEntityByIdAsync(qtestConnectorRequirementId, false);
        if (entity == null)
        {
            // The method returns null instead of throwing, so callers must handle a missing
            // record.
            _logger.LogWarning($"Requirment not found in QtestDb: {qtestConnectorRequirementId}");
            return null;
        }
        
        // Only the link to the test-management requirement changes; CompleteAsync then ends the
        // unit of work.
        entity.TmRequirementId = tmRequirementId;
        
        await uow.CompleteAsync(CancellationToken);
        
        return _mapper.Map<QtestRequirementDto>(entity);
    }
    
    private async Task<QtestRequirementEntity> GetQtestRequirementEntity(
        string connectionToken,
        int qtestProjectId,
        int qtestRequirementId)
    {
        var connector = await _qtestConnectionService.GetQtestConnectionEntityByTokenAsync(connectionToken, true);
        // The connection's stored project id is converted with ToInt and compared with the
        // incoming qTest project id.
        if (connector.ProjectId.ToInt() != qtestProjectId)
        {
            return null;
        }
        
        // This uses the same three-part key as the lookup helper at the end of the class, so
        // duplicate rows make SingleOrDefaultAsync throw.
        var requirement = await GetDbContext().Requirements.Where(x =>
                x.ConnectionId == connector.Id &&
                x.TmProjectId == connector.TmProjectId &&
                x.QtestId == qtestRequirementId)
            .SingleOrDefaultAsync(_operationContextAccessor.CancellationToken);
        
        return requirement;
    }
    
    private Task<QtestRequirementEntity> GetQtestRequirementEntityByTmRequirementIdAsync(Guid id)
    {
        // Looking up Guid.Empty throws when several records have not yet been linked, because
        // SingleOrDefaultAsync allows at most one match.
        return GetQueryable().SingleOrDefaultAsync(x =>
                x.TmRequirementId == id, base._operationContextAccessor.CancellationToken);
    }

    private Task<QtestRequirementEntity> GetQtestRequirementEntityByConnectionProjectQtestId(Guid connectionId, Guid projectId, int QtestId)
    {
        return GetDbContext().Requirements.Where(x => x.ConnectionId == connectionId
                                                      && x.TmProjectId == projectId
                                                      && x.QtestId == QtestId)
            .SingleOrDefaultAsync(_operationContextAccessor.CancellationToken);
    }
}
