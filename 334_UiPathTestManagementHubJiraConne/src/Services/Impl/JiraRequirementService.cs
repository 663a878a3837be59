/*
 * Keeps local rows that link Jira issues to Test Manager requirements, and publishes connector
 * events on the simple service bus so the Test Manager side can create, update or delete its
 * matching requirement. The webhook methods follow one path: resolve the connection from the
 * webhook token, find or create the local requirement row, build the issue's browse URL, publish
 * an event, then complete the transaction unit of work. A row is created with an empty Test
 * Manager id, and UpdateTmRequirementIdAsync stores the real id. The other methods look rows up by
 * Test Manager id or delete them by connection or local id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.Transactions;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Jira.Connector.Domain;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Jira.Connector.Persistence;
using UiPath.TestManagementHub.JiraApi.Serialization.Get;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.Common;

namespace UiPath.TestManagementHub.Jira.Connector.Services.Impl;

[UnitOfWork(false, reason: "Deleted synced Requirements are recreated on resync test fails")]
public class JiraRequirementService : BaseEntityWithIdService<JiraConnectorDbContext, JiraRequirementEntity, JiraRequirementDto>, IJiraRequirementService
{
    public JiraRequirementService(
        IDbContextProvider<JiraConnectorDbContext> dbContextProvider,
        IServiceUtilities<JiraRequirementService> serviceUtilities)
        : base(dbContextProvider, serviceUtilities)
    {
    }

    /// <inheritdoc/>
    public async Task<JiraRequirementDto> GetJiraRequirementByTmRequirementIdAsync(Guid tmRequirementId)
    {
        // SingleOrDefault gives a null entity when no row has this Test Manager id, and it throws
        // if more than one row does.
        var entity = await GetJiraRequirementEntityByTmRequirementIdAsync(tmRequirementId);
        return _mapper.Map<JiraRequirementDto>(entity);
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<JiraRequirementDto>> GetJiraRequirementsByTmRequirementIdsAsync(IEnumerable<Guid> tmRequirementIds)
    {
        // EF turns Contains over the given ids into an IN filter, so an empty id list returns an
        // empty result.
        var requirements = GetQueryable().Where(req => tmRequirementIds.Contains(req.TmRequirementId));

        // ProjectTo builds the DTO shape inside the query, so full entities are not loaded.
        return await _mapper
            .ProjectTo<JiraRequirementDto>(requirements)
            .ToListAsync(_operationContextAccessor.CancellationToken);
    }

    /// <inheritdoc/>
    public async Task<JiraRequirementDto> CreateJiraRequirementAsync(string token, TMHWebhook webhookResponse)
    {
        using IUnitOfWork uow = CreateTransactionUow();

        // An unknown token throws not found here, before any row is written or any event is
        // published.
        var connector = await GetJiraConnectionEntityByTokenAsync(token);
        //Workaround for MCP, because Description was null yet MCP somehow passed
        webhookResponse.Description ??= string.Empty;

        // TmRequirementId stays Guid.Empty until UpdateTmRequirementIdAsync stores the id of the
        // requirement the Test Manager side creates.
        var createJiraRequirement = new CreateJiraRequirement()
        {
            CorrelationId = Guid.NewGuid(),
            ConnectionId = connector.Id,
            JiraId = webhookResponse.IssueId,
            JiraKey = webhookResponse.IssueKey,
            TmRequirementId = Guid.Empty,
            TmProjectId = connector.TmProjectId
        };

        var entity = await CreateEntityAsync(createJiraRequirement);

        // WebUrl is used when it is set, and ServerUrl is used when WebUrl is null or empty.
        var baseUrl = !string.IsNullOrEmpty(connector.WebUrl) ? connector.WebUrl : connector.ServerUrl;

        var jiraRequirementUrl = CreateJiraRequirementUrl(baseUrl, webhookResponse.IssueKey);

        // The event reuses the command's correlation id, and ConnectorRequirementId carries the
        // local row id so the Test Manager side can point back to this row.
        var requirementCreated = new ConnectorRequirementCreated
        {
            CorrelationId = createJiraRequirement.CorrelationId,
            ProjectId = createJiraRequirement.TmProjectId,
            Name = webhookResponse.Name,
            Description = webhookResponse.Description,
            ForeignReference = jiraRequirementUrl,
            ConnectorRequirementId = entity.Id
        };

        await _simpleServiceBus.Publish(requirementCreated);

        // The unit of work completes only after the publish succeeds, so an exception from either
        // call leaves it uncompleted.
        await uow.CompleteAsync(CancellationToken);

        return _mapper.Map<JiraRequirementDto>(entity);
    }

    /// <inheritdoc/>
    public async Task DeleteJiraRequirementsByConnectionIdAsync(Guid connectionId)
    {
        var requirementsToDelete = await GetQueryable()
            .Where(x => x.ConnectionId == connectionId)
            .ToListAsync(_operationContextAccessor.CancellationToken);

        // No rows means no delete and no event.
        if (!requirementsToDelete.Any())
        {
            return;
        }

        // The rows are removed through the context and saved right away, without a unit of work.
        var dbContext = GetDbContext();

        // perform safe delete using tenant from operation context
        dbContext.Requirements.RemoveRange(requirementsToDelete);
        await dbContext.SaveChangesAsync(_operationContextAccessor.CancellationToken);

        // Ids is a deferred Select over the list already loaded. Rows that were never linked add
        // Guid.Empty to it.
        var deleteRequirementsEvent = new ConnectorRequirementsDeleted
        {
            Ids = requirementsToDelete.Select(x => x.TmRequirementId)
        };

        await _simpleServiceBus.Publish(deleteRequirementsEvent);
    }

    /// <inheritdoc/>
    public async Task<JiraRequirementDto> UpdateJiraRequirementAsync(string token, TMHWebhook webhookResponse, bool forceCreation = false)
    {
        using IUnitOfWork uow = CreateTransactionUow();

        var connector = await GetJiraConnectionEntityByTokenAsync(token);

        // The match uses the connection, its Test Manager project and the numeric Jira issue id,
        // not the issue key.
        var entity = await GetJiraRequirementEntityByConnectionProjectJiraId(connector.Id, connector.TmProjectId, webhookResponse.IssueId);
        if (entity is null)
        {
            // With forceCreation, an issue with no local row is created instead, and
            // CreateJiraRequirementAsync resolves the token again.
            if (forceCreation)
            {
                return await CreateJiraRequirementAsync(token, webhookResponse);
            }

            _logger.LogWarning($"Requirement not found in JiraDb: {webhookResponse.IssueId}");
            // Without forceCreation, a missing row becomes a not-found error that carries the Jira
            // issue id.
            throw new CustomNotFoundException(ErrorCodes.NotFound_JiraRequirement, new KeyValuePair<string, object>("id", webhookResponse.IssueId));
        }

        //Workaround for MCP, because Description was null yet MCP somehow passed
        webhookResponse.Description ??= string.Empty;

        var baseUrl = !string.IsNullOrEmpty(connector.WebUrl) ? connector.WebUrl : connector.ServerUrl;

        var jiraRequirementUrl = CreateJiraRequirementUrl(baseUrl, webhookResponse.IssueKey);

        // The local row is not changed. Only this event carries the new name, description and URL,
        // with a fresh correlation id and the stored Test Manager id.
        var requirementUpdated = new ConnectorRequirementUpdated
        {
            CorrelationId = Guid.NewGuid(),
            Id = entity.TmRequirementId,
            ProjectId = connector.TmProjectId,
            Name = webhookResponse.Name,
            Description = webhookResponse.Description,
            ForeignReference = jiraRequirementUrl,
            ConnectorRequirementId = entity.Id
        };

        await _simpleServiceBus.Publish(requirementUpdated);

        await uow.CompleteAsync(CancellationToken);

        return _mapper.Map<JiraRequirementDto>(entity);
    }

    /// <inheritdoc/>
    public async Task DeleteJiraRequirementAsync(string token, TMHWebhook webhookResponse)
    {
        using IUnitOfWork uow = CreateTransactionUow();

        var connector  = await GetJiraConnectionEntityByTokenAsync(token);
        var entity = await GetJiraRequirementEntityByConnectionProjectJiraId(connector.Id, connector.TmProjectId, webhookResponse.IssueId);

        // A missing row is skipped without an error, so a repeated delete webhook only completes
        // the unit of work.
        if (entity is not null)
        {
            var dbContext = GetDbContext();
            dbContext.Requirements.Remove(entity);
            // The removal is saved before the event is published, and UseEventContext attaches the
            // current operation context to the event.
            await uow.SaveChangesAsync(_operationContextAccessor.CancellationToken);

            var evt = new ConnectorRequirementDeleted
            {
                Id = entity.TmRequirementId,
                ConnectorRequirementId = entity.Id,
            }.UseEventContext(_operationContextAccessor);

            await _simpleServiceBus.Publish(evt);
        }

        await uow.CompleteAsync(CancellationToken);
    }

    /// <summary>
    /// Deletes by local row id through the base service's DeleteEntityAsync.
    /// </summary>
    public Task DeleteJiraRequirementAsync(Guid id)
    {
        return base.DeleteEntityAsync(null, id, false);
    }

    /// <inheritdoc/>
    public async Task<JiraRequirementDto> UpdateTmRequirementIdAsync(Guid jiraConnectorRequirementId, Guid tmRequirementId)
    {
        using IUnitOfWork uow = CreateTransactionUow();

        var entity = await FindEntityByIdAsync(jiraConnectorRequirementId, false);

        // Unlike UpdateJiraRequirementAsync, a missing row logs a warning and returns null instead
        // of throwing.
        if (entity is null)
        {
            _logger.LogWarning($"Requirment not found in JiraDb: {jiraConnectorRequirementId}");
            return null;
        }

        // No explicit save comes between this assignment and CompleteAsync.
        entity.TmRequirementId = tmRequirementId;
        await uow.CompleteAsync(CancellationToken);

        return _mapper.Map<JiraRequirementDto>(entity);
    }

    /// <summary>
    /// A base of "B/" or "B" both give "B/browse/ABC-1" for key "ABC-1", so there is never a
    /// doubled or missing slash.
    /// </summary>
    private string CreateJiraRequirementUrl(string baseUrl, string issueKey)
        => baseUrl.EndsWith("/") ? $"{baseUrl}browse/{issueKey}" : $"{baseUrl}/browse/{issueKey}";

    /// <summary>
    /// With throwNotFound false, an unknown token returns null instead of throwing. SingleOrDefault
    /// throws if two connections share one token.
    /// </summary>
    private async Task<JiraConnectionEntity> GetJiraConnectionEntityByTokenAsync(string token, bool throwNotFound = true)
    {
        // search by token ignoring the tenant - tenant determined from the Token
        var connection = await GetDbContext().Connections.SingleOrDefaultAsync(x => x.Token == token, _operationContextAccessor.CancellationToken);

        if (connection is null && throwNotFound)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_JiraConnection_Token, new KeyValuePair<string, object>("value", token));
        }

        return connection;
    }

    /// <remarks>
    /// Supports multiple tenant lookup
    /// </remarks>
    private async Task<JiraRequirementEntity> GetJiraRequirementEntityByTmRequirementIdAsync(Guid id)
        => await GetQueryable().SingleOrDefaultAsync(x => x.TmRequirementId == id, _operationContextAccessor.CancellationToken);

    /// <summary>
    /// Reads the Requirements set directly instead of GetQueryable. It returns null when no row
    /// matches the connection, project and Jira id, and it throws if several rows do.
    /// </summary>
    private async Task<JiraRequirementEntity> GetJiraRequirementEntityByConnectionProjectJiraId(Guid connectionId, Guid projectId, int jiraId)
        => await GetDbContext().Requirements.Where(x => x.ConnectionId == connectionId && x.TmProjectId == projectId && x.JiraId == jiraId).SingleOrDefaultAsync(_operationContextAccessor.CancellationToken);
}
