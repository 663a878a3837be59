/*
 * Keeps a local table that links qTest test cases to hub test cases for each connection and hub
 * project, and publishes events on the service bus whenever a link is created, updated or deleted.
 * Methods that take a connection token resolve the connection first. Syncing fetches the test case
 * through a qTest API client built from that connection, then either creates a link row and
 * publishes a created event or publishes an updated event for the existing row. Other methods
 * record the hub test case id and the automation id on stored rows inside a transactional unit of
 * work.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Qtest.Api;
using UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Domain;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Common.Extensions;
using Microsoft.Extensions.Logging;

namespace UiPath.TestManagementHub.Qtest.Connector.Services.Impl;

[UnitOfWork]
public class QtestTestCaseService : BaseEntityWithIdService<QtestConnectorDbContext, QtestTestCaseEntity, QtestTestCaseDto>, IQtestTestCaseService
{
    private readonly IQtestConnectionService _qtestConnectionService;
    private readonly IQtestApiClientFactory _clientFactory;

    public QtestTestCaseService(IQtestConnectionService qtestConnectionService,
        IQtestApiClientFactory clientFactory,
        IDbContextProvider<QtestConnectorDbContext> dbContextProvider,
        IServiceUtilities<QtestTestCaseService> serviceUtilities) : base(
        dbContextProvider: dbContextProvider, serviceUtilities: serviceUtilities)
    {
        // A missing dependency fails here at construction rather than at the first sync or delete.
        _qtestConnectionService = qtestConnectionService ?? throw new ArgumentNullException(nameof(qtestConnectionService));
        _clientFactory = clientFactory ?? throw new ArgumentNullException(nameof(clientFactory));
    }

    public async Task SyncQtestTestCaseAsync(string connectionToken, int qtestProjectId, int qtestTestCaseId)
    {
        var connector = await _qtestConnectionService.GetQtestConnectionEntityByTokenAsync(connectionToken);

        // The event must belong to the connection's own project: with the connection's project at
        // 12 and an event for project 15, the method returns without calling qTest.
        if (connector.ProjectId.ToInt() != qtestProjectId)
            return;

        // A new client is built on every call, from a configuration mapped off this connection's
        // entity.
        var client = GetClientForConnectionAsync(connector);
        var testCase = await client.GetTestCase(qtestProjectId, qtestTestCaseId);

        // A test case that qTest no longer returns is skipped, so no row is created or updated.
        if (testCase == null)
        {
            return;
        }

        await CreateOrUpdateQtestTestCaseAsync(connectionToken, testCase);
    }

    public async Task DeleteQtestTestCaseAsync(string connectionToken, int qtestProjectId, int qtestTestCaseId)
    {
        // Returns null both when the project does not match and when no row exists, so both cases
        // end in the same silent return.
        var testCase = await GetQtestTestCaseEntity(connectionToken, qtestProjectId, qtestTestCaseId);

        if (testCase == null)
        {
            return;
        }

        // The row is deleted before the event is sent, so if the delete throws, nothing is
        // published; the event uses ids read before deletion.
        await DeleteAsync(testCase.Id);

        await _simpleServiceBus.Publish(new ConnectorTestCaseDeleted()
        {
            ConnectorTestCaseId = testCase.Id,
            Id = testCase.TmTestCaseId
        });
    }

    public Task DeleteAsync(Guid id)
    {
        // Deletion here carries no command object, only the row id.
        return DeleteEntityAsync(command: default, id: id);
    }

    private async Task<QtestTestCaseEntity> GetQtestTestCaseEntity(string connectionToken, int qtestProjectId, int qtestTestCaseId)
    {
        var connector = await _qtestConnectionService.GetQtestConnectionEntityByTokenAsync(connectionToken);

        if (connector.ProjectId.ToInt() != qtestProjectId)
        {
            return null;
        }

        // The match includes the hub project as well as the connection and qTest id;
        // SingleOrDefaultAsync throws if more than one row matches.
        var testCase = await GetDbContext().TestCases
            .Where(x => x.ConnectionId == connector.Id &&
                        x.TmProjectId == connector.TmProjectId &&
                        x.QtestId == qtestTestCaseId)
            .SingleOrDefaultAsync(_operationContextAccessor.CancellationToken);

        return testCase;
    }

    public async Task<QtestTestCaseDto> CreateQtestTestCaseAsync(string connectionToken, TestCaseDto testCase)
    {
        // The row insert and the created event sit in one unit of work, and CompleteAsync is
        // reached only if both steps succeed.
        using var uow = CreateTransactionUow();

        var connector = await _qtestConnectionService.GetQtestConnectionEntityByTokenAsync(connectionToken);
        // The hub test case id is not known yet; UpdateTmEntityIdAsync writes it later onto the
        // row found by this row's id.
        var createQtestTestCase = new CreateQtestTestCase()
        {
            CorrelationId = _operationContextAccessor.OperationContext.CorrelationId,
            ConnectionId = connector.Id,
            QtestId = testCase.Id,
            TmTestCaseId = Guid.Empty,
            TmProjectId = connector.TmProjectId,
        };

        var entity = await CreateEntityAsync(createQtestTestCase);

        // ConnectorTestCaseId carries the new row's id so a reply can be matched back to this
        // link.
        var requirementCreated = new ConnectorTestCaseCreated()
        {
            CorrelationId = createQtestTestCase.CorrelationId,
            ProjectId = createQtestTestCase.TmProjectId,
            Name = testCase.Name,
            Description = testCase.Description,
            ForeignReference = testCase.WebUrl,
            ConnectorTestCaseId = entity.Id,
        };

        await _simpleServiceBus.Publish(requirementCreated);

        await uow.CompleteAsync(CancellationToken);

        return _mapper.Map<QtestTestCaseDto>(entity);
    }

    public async Task<QtestTestCaseDto> CreateOrUpdateQtestTestCaseAsync(string connectionToken, TestCaseDto testCase)
    {
        var connector = await _qtestConnectionService.GetQtestConnectionEntityByTokenAsync(connectionToken);

        // A missing row for this connection, project and qTest id sends control to the create
        // path, so the same qTest case syncs as either a create or an update.
        var entity = await GetQtestTestCaseEntityByConnectionProjectQtestId(connector.Id, connector.TmProjectId, testCase.Id);
        if (entity == null)
        {
            return await CreateQtestTestCaseAsync(connectionToken, testCase);
        }

        // This branch stores nothing; it only republishes the qTest name, description and web URL,
        // along with the stored hub id and automation id.
        var testCaseUpdated = new ConnectorTestCaseUpdated()
        {
            Id = entity.TmTestCaseId,
            CorrelationId = _operationContextAccessor.OperationContext.CorrelationId,
            ProjectId = connector.TmProjectId,
            Name = testCase.Name,
            Description = testCase.Description,
            ForeignReference = testCase.WebUrl,
            ConnectorTestCaseId = entity.Id,
            AutomationId = entity.AutomationId
        };

        await _simpleServiceBus.Publish(testCaseUpdated);

        return _mapper.Map<QtestTestCaseDto>(entity);
    }

    public async Task<QtestTestCaseDto> GetQtestTestCaseByTmTestCaseIdAsync(Guid tmTestCaseId)
    {
        var entity = await GetQtestTestCaseEntityByTmTestCaseIdAsync(tmTestCaseId);

        // When no row has this hub id, the mapper receives null.
        return _mapper.Map<QtestTestCaseDto>(entity);
    }

    /// <summary>
    /// Internal method: Gets a QtestTestCaseEntity by connection, project and qtest id.
    /// </summary>
    private Task<QtestTestCaseEntity> GetQtestTestCaseEntityByConnectionProjectQtestId(Guid connectionId, Guid tmProjectId, int testCaseId)
    {
        // The same three-field match as GetQtestTestCaseEntity, but without the project check, so
        // the create-or-update path finds rows directly by connection.
        return GetDbContext()
            .TestCases
            .Where(x =>
                x.ConnectionId == connectionId &&
                x.TmProjectId == tmProjectId &&
                x.QtestId == testCaseId)
            .SingleOrDefaultAsync(_operationContextAccessor.CancellationToken);
    }

    /// <summary>
    /// Internal method: Gets a QtestTestCaseEntity by TmTestCaseId.
    /// </summary>
    private Task<QtestTestCaseEntity> GetQtestTestCaseEntityByTmTestCaseIdAsync(Guid tmTestCaseId)
    {
        // Takes the first match if several rows share one hub id.
        return GetEntitySet().FirstOrDefaultAsync(x => x.TmTestCaseId == tmTestCaseId, _operationContextAccessor.CancellationToken);
    }

    /// <summary>
    /// Internal method to create client for the given connector using connector-specific configuration.
    /// </summary>
    private IQtestApiClient GetClientForConnectionAsync(QtestConnectionEntity connector)
    {
        var config = _mapper.Map<QtestConfiguration>(connector);

        return _clientFactory.CreateClient(config);
    }

    public async Task<QtestTestCaseDto> UpdateTmEntityIdAsync(Guid connectorTestCaseId, Guid tmTestCaseId)
    {
        using var uow = CreateTransactionUow();

        // A link that has been removed is not found, so it cannot receive a hub id.
        var entity = await FindEntityByIdAsync(connectorTestCaseId, throwNotFound: false);

        if (entity == null)
        {
            _logger.LogWarning($"TestCase not found in QtestDb: {connectorTestCaseId}");
            // Returning here means CompleteAsync is never called, so the unit of work is disposed
            // without being completed.
            return null;
        }

        // Only the hub id changes; the row stays linked to the same connection and qTest case.
        entity.TmTestCaseId = tmTestCaseId;

        await uow.CompleteAsync(CancellationToken);

        return _mapper.Map<QtestTestCaseDto>(entity);
    }

    public async Task<IEnumerable<QtestTestCaseDto>> GetTestCasesByConnectionIdAsync(Guid connectionId)
    {
        // The filter and the projection run as one database query, and a connection with no rows
        // yields an empty list.
        var testCases = GetEntitySet().Where(tc => tc.ConnectionId == connectionId);

        return await _mapper.ProjectTo<QtestTestCaseDto>(testCases).ToListAsync(_operationContextAccessor.CancellationToken);
    }

    public async Task<(QtestTestCaseDto TestCase, bool Updated)> UpdateAutomationIdAsync(UpdateAutomationDetails updateAutomationDetails)
    {
        using var uow = CreateTransactionUow();
        var entity = await GetQtestTestCaseEntityByTmTestCaseIdAsync(updateAutomationDetails.TmTestCaseId);

        if (entity == null)
        {
            return (null, false);
        }

        // The comparison must happen before the assignment. With a stored "A" and an incoming "A",
        // the flag is false, yet the row is still saved.
        var automationChanged = entity.AutomationId != updateAutomationDetails.AutomationId;

        entity.AutomationId = updateAutomationDetails.AutomationId;
        // The unit of work completes whether or not the value changed; only the returned flag
        // tells callers whether anything differed.
        await uow.CompleteAsync(CancellationToken);

        return (_mapper.Map<QtestTestCaseDto>(entity), automationChanged);
    }
}
