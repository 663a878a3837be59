/*
 * Keeps one link row per Redmine issue, keyed by connection, project and issue id, and publishes
 * requirement events on the in-process bus so the test management side can create, update or
 * delete its own requirement. Incoming issues carry a connection token, which is resolved to a
 * connection row that supplies the project id and server URL. Creation stores the link with an
 * empty requirement id, and UpdateTmRequirementIdAsync fills in the real one later. Until that
 * second call, lookups by requirement id cannot find the link. Deleting by connection removes the
 * rows first and then publishes their requirement ids.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Redmine.Connector.Domain;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Redmine.Connector.Persistence;
using UiPath.TestManagementHub.RedmineApi.Serialization.Get;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.Redmine.Connector.Services.Impl;

[UnitOfWork(false, "Deleted synced Requirements are recreated on resync test fails")]
public class RedmineRequirementService : BaseEntityWithIdService<RedmineConnectorDbContext, RedmineRequirementEntity, RedmineRequirementDto>, IRedmineRequirementService
{
    public RedmineRequirementService(IDbContextProvider<RedmineConnectorDbContext> dbContextProvider, IServiceUtilities<RedmineRequirementService> serviceUtilities) : base(dbContextProvider, serviceUtilities)
    {
    }

    public async Task<RedmineRequirementDto> GetRedmineRequirementByTmRequirementIdAsync(Guid tmRequirementId)
    {
        var entity = await GetRedmineRequirementEntityByTmRequirementIdAsync(tmRequirementId);
        return _mapper.Map<RedmineRequirementDto>(entity);
    }

    public async Task<IEnumerable<RedmineRequirementDto>> GetRedmineRequirementsByTmRequirementIdsAsync(IEnumerable<Guid> tmRequirementIds)
    {
        // EF Core turns Contains on the passed collection into an IN filter, so an empty id list
        // gives an empty result.
        var requirements = GetQueryable()
                           .Where(req => tmRequirementIds.Contains(req.TmRequirementId));

        return await _mapper.ProjectTo<RedmineRequirementDto>(requirements)
                            .ToListAsync(_operationContextAccessor.CancellationToken);
    }

    public async Task DeleteRedmineRequirementsByConnectionIdAsync(Guid connectionId)
    {
        var requirementsToDelete = await GetQueryable()
                                         .Where(x => x.ConnectionId == connectionId)
                                         .ToListAsync(_operationContextAccessor.CancellationToken);

        // Returns early with no save and no event when the connection has no links, so an empty
        // delete event is never published.
        if (!requirementsToDelete.Any())
        {
            return;
        }

        var dbContext = GetDbContext();

        dbContext.Requirements.RemoveRange(requirementsToDelete);

        await dbContext.SaveChangesAsync(_operationContextAccessor.CancellationToken);

        // The event goes out only after the save succeeds. Its ids are TmRequirementId values,
        // which can still be Guid.Empty for links never updated.
        var deleteRequirementsEvent = new ConnectorRequirementsDeleted { Ids = requirementsToDelete.Select(x => x.TmRequirementId) };
        await _simpleServiceBus.Publish(deleteRequirementsEvent);
    }

    public async Task<RedmineRequirementDto> CreateRedmineRequirementAsync(string token, RedmineIssue redmineIssue)
    {
        // Both the link insert and the event publication run inside this transaction unit of work.
        // It is completed only at the end, so if an earlier step throws, the unit of work is
        // disposed without being completed.
        using var uow = CreateTransactionUow();

        var connector = await GetRedmineConnectionEntityByTokenAsync(token);

        // Replaces a null description with an empty string before it goes on the event; this
        // changes the caller's issue object.
        redmineIssue.Description ??= string.Empty;
        
        // TmRequirementId starts as Guid.Empty, and the fresh CorrelationId ties the created event
        // back to this link.
        var createRedmineRequirement = new CreateRedmineRequirement
        {
            CorrelationId = Guid.NewGuid(),
            ConnectionId = connector.Id,
            RedmineId = redmineIssue.Id,
            TmRequirementId = Guid.Empty,
            TmProjectId = connector.TmProjectId,
        };
        var entity = await CreateEntityAsync(createRedmineRequirement);

        // For issue 42, the connection's server URL is combined with the path "issues/42" to form
        // the foreign reference.
        var redmineIssueUrl = CreateRedmineRequirementUrl(connector.ServerUrl, redmineIssue.Id);
        var requirementCreated = new ConnectorRequirementCreated
        {
            CorrelationId = createRedmineRequirement.CorrelationId,
            ProjectId = createRedmineRequirement.TmProjectId,
            Name = redmineIssue.Subject,
            Description = redmineIssue.Description,
            ForeignReference = redmineIssueUrl,
            ConnectorRequirementId = entity.Id,
        };
        
        await _simpleServiceBus.Publish(requirementCreated);
        await uow.CompleteAsync(CancellationToken);

        return _mapper.Map<RedmineRequirementDto>(entity);
    }

    public async Task<RedmineRequirementDto> CreateOrUpdateRedmineRequirementAsync(string token, RedmineIssue redmineIssue)
    {
        var connector = await GetRedmineConnectionEntityByTokenAsync(token);
        
        // SingleOrDefault returns null when no link matches and throws if more than one row
        // matches.
        var entity =
            await GetRedmineRequirementEntityByConnectionProjectRedmineId(connector.Id, connector.TmProjectId, redmineIssue.Id);

        if (entity == null)
        {
            // With no existing link this falls through to creation, which resolves the token a
            // second time.
            return await CreateRedmineRequirementAsync(token, redmineIssue);
        }
        
        redmineIssue.Description ??= string.Empty;
        var redmineIssueUrl = CreateRedmineRequirementUrl(connector.ServerUrl, redmineIssue.Id);
        // The update event targets the stored TmRequirementId and reuses the current operation's
        // correlation id. The link row itself is not changed, so nothing is saved.
        var requirementUpdated = new ConnectorRequirementUpdated
        {
            CorrelationId = _operationContextAccessor.OperationContext.CorrelationId,
            Id = entity.TmRequirementId,
            ProjectId = connector.TmProjectId,
            Name = redmineIssue.Subject,
            Description = redmineIssue.Description,
            ForeignReference = redmineIssueUrl,
            ConnectorRequirementId = entity.Id
        };

        await _simpleServiceBus.Publish(requirementUpdated);

        return _mapper.Map<RedmineRequirementDto>(entity);
    }

    public Task DeleteRedmineRequirementAsync(Guid id)
    {
        // The id here is the link row's own id, not a test management requirement id.
        return DeleteEntityAsync(null, id, false);
    }

    public async Task<RedmineRequirementDto> UpdateTmRequirementIdAsync(Guid redmineConnectorRequirementId,
        Guid tmRequirementId)
    {
        using var uow = CreateTransactionUow();
        var entity = await FindEntityByIdAsync(redmineConnectorRequirementId);

        if (entity == null)
        {
            // A missing link logs a warning and returns null instead of throwing, and the unit of
            // work is left uncompleted.
            _logger.LogWarning($"Requirment not found in RedmineDb: {redmineConnectorRequirementId}");
            return null;
        }

        // There is no explicit SaveChanges call here; writing the tracked change is left to
        // completing the unit of work.
        entity.TmRequirementId = tmRequirementId;

        await uow.CompleteAsync(CancellationToken);

        return _mapper.Map<RedmineRequirementDto>(entity);
    }

    private string CreateRedmineRequirementUrl(string baseUrl, int issueId)
    {
        return baseUrl.CombineAsUrlPath($"issues/{issueId}");
    }

    private async Task<RedmineConnectionEntity> GetRedmineConnectionEntityByTokenAsync(string token, bool throwNotFound = true)
    {
        var connection = await GetDbContext()
                               .Connections
                               .SingleOrDefaultAsync(x => x.Token == token,
                                   _operationContextAccessor.CancellationToken);

        // throwNotFound defaults to true and no caller here passes false, so an unknown token
        // always raises CustomNotFoundException carrying the token as "value".
        if (connection == null && throwNotFound)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_RedmineConnection_Token, new KeyValuePair<string, object>("value", token));
        }

        return connection;
    }

    /// <summary>
    /// Throws if more than one link holds the same requirement id, for example several still set to
    /// Guid.Empty.
    /// </summary>
    private Task<RedmineRequirementEntity> GetRedmineRequirementEntityByTmRequirementIdAsync(Guid id)
        => GetQueryable().SingleOrDefaultAsync(x => x.TmRequirementId == id, _operationContextAccessor.CancellationToken);

    /// <summary>
    /// Matches on all three keys, so the same Redmine issue id under another connection or project
    /// counts as a different link.
    /// </summary>
    private Task<RedmineRequirementEntity> GetRedmineRequirementEntityByConnectionProjectRedmineId(Guid connectionId,
        Guid projectId, int redmineId)
        => GetDbContext()
                .Requirements
                .Where(x => x.ConnectionId == connectionId && x.TmProjectId == projectId && x.RedmineId == redmineId)
                .SingleOrDefaultAsync(_operationContextAccessor.CancellationToken);
}
