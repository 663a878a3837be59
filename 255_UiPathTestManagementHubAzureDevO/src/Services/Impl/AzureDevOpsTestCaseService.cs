/*
 * Keeps Azure DevOps test case records that are linked to test management test cases, stored in
 * the connector database and read back as DTOs. Create, upsert and delete calls are passed to the
 * generic webhook base class together with this entity's connector event types. Changing an
 * automation id happens inside one transactional unit of work: load by test management id,
 * compare, overwrite, commit, then map. The read methods filter by connection and project straight
 * to DTOs in the query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.AzureDevOps.Connector.Domain;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.AzureDevOps.Connector.Persistence;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.WebApiCommon.Service;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Services.Impl;

[UnitOfWork]
public class AzureDevOpsTestCaseService : AzureDevOpsWebHookService<AzureDevOpsTestCaseEntity, AzureDevOpsTestCaseDto, ConnectorTestCaseCreated, ConnectorTestCaseUpdated>, IAzureDevOpsTestCaseService
{
    public AzureDevOpsTestCaseService(
        IDbContextProvider<AzureDevOpsConnectorDbContext> dbContextProvider,
        IServiceUtilities<AzureDevOpsTestCaseService> serviceUtilities)
        : base(dbContextProvider, serviceUtilities)
    {
    }

    public Task<AzureDevOpsTestCaseDto> CreateAzureDevOpsEntityAsync(CreateAzureDevOpsEntity createAzureDevOpsEntity) =>
        CreateAdoEntityAsync(createAzureDevOpsEntity);

    public Task DeleteAzureDevOpsEntityAsync(DeleteAzureDevOpsEntity deleteAzureDevOpsEntity) => base.DeleteAzureDevOpsEntityAsync<ConnectorTestCaseDeleted>(deleteAzureDevOpsEntity);

    public Task DeleteAzureDevOpsEntitiesByConnectionAsync(Guid connectionId) => base.DeleteByConnectionIdAsync<ConnectorTestCasesDeleted>(connectionId);

    public Task<AzureDevOpsTestCaseDto> UpsertAzureDevOpsEntityAsync(UpdateAzureDevOpsEntity updateAzureDevOpsEntity) =>
        UpsertAdoEntityAsync(updateAzureDevOpsEntity);

    /// <summary>
    /// Returns (null, false) when no linked test case exists. Otherwise the flag is true only if
    /// the id actually differs, for example stored "A" and incoming "B", and false when both match,
    /// although the commit still runs.
    /// </summary>
    public async Task<(AzureDevOpsTestCaseDto, bool AutomationChanged)> UpdateAutomationIdAsync(UpdateAutomationDetails updateAutomationDetails)
    {
        _logger.LogInformation($"UpdateAutomationIdAsync {updateAutomationDetails}");
        // The lookup and the change share this unit of work, so the edit to the tracked entity is
        // written only when CompleteAsync runs; the early return leaves it uncompleted.
        using var uow = CreateTransactionUow();
        var entity = await GetAzureDevOpsTestCaseEntityByTmTestCaseId(updateAutomationDetails.TmTestCaseId);
        if (entity == null) return (null, false);

        // The comparison has to come before the assignment, or the flag would always be false.
        bool automationChanged = entity.AutomationId != updateAutomationDetails.AutomationId;
        entity.AutomationId = updateAutomationDetails.AutomationId;

        await uow.CompleteAsync(CancellationToken);
        return (_mapper.Map<AzureDevOpsTestCaseDto>(entity), automationChanged);

    }

    public async Task<IEnumerable<AzureDevOpsTestCaseDto>> GetTestCasesForConnection(Guid connectionId)
    {
        var testCases = GetEntitySet().Where(tc => tc.ConnectionId == connectionId);
        return await _mapper.ProjectTo<AzureDevOpsTestCaseDto>(testCases).ToListAsync(_operationContextAccessor.CancellationToken);
    }
    
    public async Task<IEnumerable<AzureDevOpsTestCaseDto>> GetTestCasesForConnectionByTmIds(Guid connectionId, IEnumerable<Guid> tmTestCaseIds)
    {
        // EF Core turns the Contains call into a set-membership filter, so an empty id list
        // returns no rows.
        var testCases = GetEntitySet().Where(tc => 
            tc.ConnectionId == connectionId && 
            tmTestCaseIds.Contains(tc.TmTestCaseId));
        return await _mapper.ProjectTo<AzureDevOpsTestCaseDto>(testCases).ToListAsync(_operationContextAccessor.CancellationToken);
    }

    /// <summary>
    /// Yields null when nothing matches; with no ordering, the row picked among duplicates is not
    /// defined.
    /// </summary>
    private Task<AzureDevOpsTestCaseEntity> GetAzureDevOpsTestCaseEntityByTmTestCaseId(Guid tmTestCaseId) => GetEntitySet()
        .FirstOrDefaultAsync(x => x.TmTestCaseId == tmTestCaseId, _operationContextAccessor.CancellationToken);
}
