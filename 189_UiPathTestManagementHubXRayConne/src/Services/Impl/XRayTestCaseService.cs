/*
 * Keeps stored Xray test-case rows in step with Jira issue webhooks and publishes a connector
 * event on the service bus for each create, update and delete. The webhook methods share one order
 * of steps: open a transaction unit of work, find the connection by its token, find the row by
 * connection, project and Jira issue id, change the database, publish the event, then complete the
 * unit of work. Other methods write a test management test case id or an automation id onto an
 * existing row, delete rows by id or connection, or read rows and Jira keys. Results come back as
 * DTOs mapped from the entities.
 */
using UiPath.TestManagementHub.SimpleServiceBus;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.JiraApi.Serialization.Get;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.XRay.Connector.Domain;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;
using UiPath.TestManagementHub.XRay.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.XRay.Connector.Persistence;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Common.Extensions;

namespace UiPath.TestManagementHub.XRay.Connector.Services.Impl;

[UnitOfWork(false, null)]
public class XRayTestCaseService : BaseEntityWithIdService<XRayConnectorDbContext, XRayTestCaseEntity, XRayTestCaseDto>, IXRayTestCaseService
{
    public XRayTestCaseService(IDbContextProvider<XRayConnectorDbContext> dbContextProvider, IServiceUtilities<XRayTestCaseService> serviceUtilities)
        : base(dbContextProvider, serviceUtilities)
    {
    }

    public Task<XRayTestCaseDto> GetXRayTestCaseByIdAsync(Guid id)
    {
        return GetEntityAsDtoByIdAsync(id);
    }

    public async Task<XRayTestCaseDto> GetXRayTestCaseByTmTestCaseIdAsync(Guid tmTestCaseId)
    {
        return _mapper.Map<XRayTestCaseDto>(await GetXrayTestCaseEntityByTmTestCaseIdAsync(tmTestCaseId));
    }

    public async Task<XRayTestCaseDto> CreateXRayTestCaseAsync(string token, TMHWebhook webhookResponse)
    {
        // The row insert and the event publish both happen inside this unit of work, which is
        // completed only after the event has gone out.
        using var uow = CreateTransactionUow();
        // Throws CustomNotFoundException when no connection has this token. SingleOrDefaultAsync
        // also throws if two connections share the same token.
        var connection = await GetXrayConnectionEntityByTokenAsync(token);
        // A missing description becomes an empty string, so the published event never carries a
        // null description.
        webhookResponse.Description ??= string.Empty;

        // The new correlation id is reused on the created event below, which ties the stored row
        // to that event.
        var command = new CreateXRayTestCase
        {
            CorrelationId = Guid.NewGuid(),
            ConnectionId = connection.Id,
            JiraId = webhookResponse.IssueId,
            JiraKey = webhookResponse.IssueKey,
            TmProjectId = connection.TmProjectId
        };

        // The Id given to the new row is sent as ConnectorTestCaseId, so later events can point
        // back to this row.
        var entity = await CreateEntityAsync(command);

        var baseUrl = GetBaseUrl(connection);
        // The link is the chosen base URL joined with "browse/{key}". For example, issue key ABC-1
        // gives the base URL plus browse/ABC-1. It is sent as ForeignReference.
        var xRayTestCaseUrl = CreateXRayTestCaseUrl(baseUrl, webhookResponse.IssueKey);
        var xRayTestCaseCreated = new ConnectorTestCaseCreated
        {
            CorrelationId = command.CorrelationId,
            ProjectId = connection.TmProjectId,
            Name = webhookResponse.Name,
            Description = webhookResponse.Description,
            ForeignReference = xRayTestCaseUrl,
            ConnectorTestCaseId = entity.Id
        };

        await _simpleServiceBus.Publish(xRayTestCaseCreated);

        await uow.CompleteAsync(CancellationToken);

        return _mapper.Map<XRayTestCaseDto>(entity);
    }

    public async Task<XRayTestCaseDto> UpdateXRayTestCaseAsync(string token, TMHWebhook webhookResponse, bool forceCreation = false)
    {
        using var uow = CreateTransactionUow();
        var connection = await GetXrayConnectionEntityByTokenAsync(token);

        // All three values must match. SingleOrDefaultAsync throws if more than one row matches.
        var entity = await GetXrayTestCaseEntityByConnectionProjectJiraId(connection.Id, connection.TmProjectId, webhookResponse.IssueId);
        if (entity == null)
        {
            if (forceCreation)
            {
                // With forceCreation an unknown issue is created instead. That path opens its own
                // unit of work while this one is still open, and it publishes a created event, not
                // an updated one.
                return await CreateXRayTestCaseAsync(token, webhookResponse);
            }
            _logger.LogWarning("TestCase not found in XRayDb: {jiraId}", webhookResponse.IssueId);
            throw new CustomNotFoundException(Common.Validators.ErrorCodes.NotFound_XRayTestCase, new KeyValuePair<string, object>("id", webhookResponse.IssueId));
        }

        webhookResponse.Description ??= string.Empty;

        var baseUrl = GetBaseUrl(connection);
        var xRayTestCaseUrl = CreateXRayTestCaseUrl(baseUrl, webhookResponse.IssueKey);

        await uow.SaveChangesAsync(CancellationToken);

        // The name, description and link come from the webhook. The test management id and the
        // automation id come from the stored row.
        var xRayTestCaseUpdated = new ConnectorTestCaseUpdated
        {
            CorrelationId = Guid.NewGuid(),
            Id = entity.TmTestCaseId,
            ProjectId = connection.TmProjectId,
            Name = webhookResponse.Name,
            Description = webhookResponse.Description,
            ForeignReference = xRayTestCaseUrl,
            ConnectorTestCaseId = entity.Id,
            AutomationId = entity.AutomationId
        };

        await _simpleServiceBus.Publish(xRayTestCaseUpdated);

        await uow.CompleteAsync(CancellationToken);

        return _mapper.Map<XRayTestCaseDto>(entity);
    }

    public async Task<XRayTestCaseDto> UpdateTmTestCaseIdAsync(Guid xRayConnectorTestCaseId, Guid tmTestCaseId)
    {
        using var uow = CreateTransactionUow();
        // An unknown id returns null after a warning instead of throwing, unlike the webhook
        // update.
        var entity = await FindEntityByIdAsync(xRayConnectorTestCaseId, false);
        if (entity == null)
        {
            _logger.LogWarning("TestCase not found in XRayDb: {id}", xRayConnectorTestCaseId);
            return null;
        }

        // No explicit save is called here. The tracked change is written when the unit of work
        // completes.
        entity.TmTestCaseId = tmTestCaseId;
        await uow.CompleteAsync(CancellationToken);

        return _mapper.Map<XRayTestCaseDto>(entity);
    }

    public async Task DeleteXrayTestCaseAsync(string token, TMHWebhook webhookResponse)
    {
        using var uow = CreateTransactionUow();
        var connection = await GetXrayConnectionEntityByTokenAsync(token);

        var entity = await GetXrayTestCaseEntityByConnectionProjectJiraId(connection.Id, connection.TmProjectId, webhookResponse.IssueId);
        // A webhook for an unknown issue is not an error. The unit of work still completes, and no
        // event is published.
        if (entity != null)
        {
            var dbContext = GetDbContext();
            dbContext.TestCases.Remove(entity);
            // The removal is saved before publishing. The event is then built from the entity
            // still held in memory.
            await uow.SaveChangesAsync(_operationContextAccessor.CancellationToken);
            var evt = new ConnectorTestCaseDeleted
            {
                Id = entity.TmTestCaseId,
                ConnectorTestCaseId = entity.Id,
            }.UseEventContext(_operationContextAccessor);
            await _simpleServiceBus.Publish(evt);
        }

        await uow.CompleteAsync(CancellationToken);
    }

    public Task DeleteXRayTestCaseAsync(Guid id)
    {
        return DeleteEntityAsync(null, id, false);
    }

    public async Task DeleteXRayTestCasesByConnectionIdAsync(Guid connectionId)
    {
        // This method runs without a unit of work. It loads the matching rows and saves straight
        // through the DbContext.
        var testCasesToDelete = await GetQueryable()
            .Where(x => x.ConnectionId == connectionId)
            .ToListAsync(_operationContextAccessor.CancellationToken);

        // When there are no rows, the method returns early, so no empty delete event is published.
        if (!testCasesToDelete.Any())
        {
            return;
        }

        var dbContext = GetDbContext();
        dbContext.TestCases.RemoveRange(testCasesToDelete);
        await dbContext.SaveChangesAsync(_operationContextAccessor.CancellationToken);

        // A single event lists the test management ids of all removed rows. The Select runs over
        // the list already loaded, so it does not query the deleted rows again.
        var deleteTestCasesEvent = new ConnectorTestCasesDeleted
        {
            Ids = testCasesToDelete.Select(x => x.TmTestCaseId)
        };
        await _simpleServiceBus.Publish(deleteTestCasesEvent);
    }

    public async Task<XRayTestCaseDto> UpdateAutomationIdAsync(Guid tmTestCaseId, Guid? automationId)
    {
        using var uow = CreateTransactionUow();
        // The lookup uses FirstOrDefaultAsync, so if several rows share this test management id,
        // only the first one found is updated.
        var entity = await GetXrayTestCaseEntityByTmTestCaseIdAsync(tmTestCaseId);
        if (entity == null)
        {
            _logger.LogWarning("TestCase not found in XRayDb: {id}", tmTestCaseId);
            return null;
        }

        // Passing null clears any automation link stored on the row.
        entity.AutomationId = automationId;
        await uow.CompleteAsync(CancellationToken);
        return _mapper.Map<XRayTestCaseDto>(entity);
    }

    public async Task<string> GetTestKeyByTmTestCaseIdAndConnectionIdAsync(Guid id, Guid connectionId)
    {
        _logger.LogDebug($"GetTestKeyById {id}, {connectionId}");
        // Returns null when no row matches both the test management id and the connection.
        var key = await GetQueryable()
            .Where(tc => tc.TmTestCaseId == id && tc.ConnectionId == connectionId)
            .Select(tc => tc.JiraKey)
            .FirstOrDefaultAsync(_operationContextAccessor.CancellationToken);
        return key;
    }

    private string GetBaseUrl(XRayConnectionEntity connection)
    {
        // WebUrl takes precedence. ServerUrl is used only when WebUrl is null or empty.
        return string.IsNullOrEmpty(connection.WebUrl) ? connection.ServerUrl : connection.WebUrl;
    }

    private string CreateXRayTestCaseUrl(string baseUrl, string issueKey)
    {
        return baseUrl.CombineAsUrlPath($"browse/{issueKey}");
    }

    private async Task<XRayConnectionEntity> GetXrayConnectionEntityByTokenAsync(string token, bool throwNotFound = true)
    {
        // If throwNotFound is false, a token with no matching connection returns null instead of
        // throwing.
        var connection = await GetDbContext().Connections.SingleOrDefaultAsync(x => x.Token == token, _operationContextAccessor.CancellationToken);
        if (connection == null && throwNotFound)
        {
            throw new CustomNotFoundException(Common.Validators.ErrorCodes.NotFound_ConnectorConnection, new KeyValuePair<string, object>("value", token));
        }
        return connection;
    }

    private async Task<XRayTestCaseEntity> GetXrayTestCaseEntityByTmTestCaseIdAsync(Guid tmTestCaseId)
    {
        return await GetQueryable().FirstOrDefaultAsync(x => x.TmTestCaseId == tmTestCaseId, _operationContextAccessor.CancellationToken);
    }

    private async Task<XRayTestCaseEntity> GetXrayTestCaseEntityByConnectionProjectJiraId(Guid connectionId, Guid projectId, int jiraId)
    {
        // jiraId is the numeric Jira issue id taken from the webhook's IssueId, not the issue key.
        return await GetQueryable()
            .SingleOrDefaultAsync(x => x.ConnectionId == connectionId && x.TmProjectId == projectId && x.JiraId == jiraId, _operationContextAccessor.CancellationToken);
    }

}
