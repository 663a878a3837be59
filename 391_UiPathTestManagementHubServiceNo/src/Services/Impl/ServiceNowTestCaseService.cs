/*
 * Stores and queries ServiceNow test-case records tied to test-management test cases. Create,
 * update and delete hand off to generic base-class helpers, each given a type argument for the
 * matching test-case operation. Automation-id updates load a record by its test-management id
 * inside a transaction, change only that field and report whether it differed. The queries filter
 * by connection and project rows straight into DTOs.
 */
namespace UiPath.TestManagementHub.ServiceNow.Connector.Services.Impl;

[UnitOfWork(setTenant: true)]
public class ServiceNowTestCaseService : ServiceNowWebHookService<ServiceNowTestCaseEntity, ServiceNowTestCaseDto>,
    IServiceNowTestCaseService
{
    public ServiceNowTestCaseService(IDbContextProvider<ServiceNowConnectorDbContext> dbContextProvider,
        IServiceUtilities<ServiceNowTestCaseService> serviceUtilities)
        : base(dbContextProvider, serviceUtilities)
    {
    }

    public async Task<ServiceNowTestCaseDto> CreateEntityAsync(CreateEntity createEntity)
    {
        return await CreateEntityAsync<ConnectorTestCaseCreated>(createEntity);
    }

    public async Task DeleteEntityAsync(DeleteEntity deleteEntity)
    {
        await DeleteEntityAsync<ConnectorTestCaseDeleted>(deleteEntity);
    }

    public async Task DeleteEntitiesByConnectionAsync(Guid connectionId)
    {
        await DeleteByConnectionIdAsync<ConnectorTestCasesDeleted>(connectionId);
    }

    public async Task<ServiceNowTestCaseDto> UpdateEntityAsync(UpdateEntity updateEntity)
    {
        return await UpdateEntityAsync<ConnectorTestCaseUpdated>(updateEntity);
    }

    public async Task<ServiceNowAutomationIdResultDto> UpdateAutomationIdAsync(
        UpdateAutomationDetails updateAutomationDetails)
    {
        using var uow = CreateTransactionUow();
        var entity = await GetServiceNowTestCaseEntityByTmTestCaseId(updateAutomationDetails.TmTestCaseId);
        // With no matching record nothing is written, AutomationChanged is false and TestCase is
        // not set.
        if (entity is null)
        {
            return new ServiceNowAutomationIdResultDto { AutomationChanged = false };
        }

        // Compared before the assignment, since afterwards both values match: stored "A" and
        // incoming "B" gives true, while equal values give false but still save.
        var automationChanged = entity.AutomationId != updateAutomationDetails.AutomationId;

        entity.AutomationId = updateAutomationDetails.AutomationId;
        // Completing the unit of work after the assignment is what persists the new automation id.
        await uow.CompleteAsync(CancellationToken);

        return new ServiceNowAutomationIdResultDto
        {
            TestCase = _mapper.Map<ServiceNowTestCaseDto>(entity),
            AutomationChanged = automationChanged
        };
    }

    public async Task<IEnumerable<ServiceNowTestCaseDto>> GetTestCasesForConnection(Guid connectionId)
    {
        var testCases = GetQueryable().Where(tc => tc.ConnectionId == connectionId);
        return await _mapper.ProjectTo<ServiceNowTestCaseDto>(testCases).ToListAsync(_operationContextAccessor.CancellationToken);
    }

    public async Task<IEnumerable<ServiceNowTestCaseDto>> GetTestCasesForConnectionByTmIds(Guid connectionId, IEnumerable<Guid> tmTestCaseIds)
    {
        // An empty id list matches no rows, so the result is empty.
        var testCases = GetQueryable().Where(tc => tc.ConnectionId == connectionId && tmTestCaseIds.Contains(tc.TmTestCaseId));
        return await _mapper.ProjectTo<ServiceNowTestCaseDto>(testCases).ToListAsync(_operationContextAccessor.CancellationToken);
    }

    private async Task<ServiceNowTestCaseEntity> GetServiceNowTestCaseEntityByTmTestCaseId(Guid tmTestCaseId)
    {
        // This lookup ignores the connection, so if several connections hold the same
        // test-management id, whichever row the database returns first is used.
        return await GetQueryable().FirstOrDefaultAsync(x => x.TmTestCaseId == tmTestCaseId, _operationContextAccessor.CancellationToken);
    }
}
