/*
 * Manages defect records and keeps each defect's external link and key, held as a connector defect
 * record, in step with it through a private ConnectorDefectService. Reads, creation and single
 * deletes go through base-class helpers, while bulk delete and sync-status updates run inside
 * their own transactional unit of work. A patch is mapped through an UpdateDefectPriorityAndStatus
 * patch type before it reaches the entity. The OnAfterPatch hook reads link and label from the
 * original patch, creates or updates the connector record, and leaves it in context data for
 * PatchAsync to copy into the returned DTO.
 */
using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Transactions;

using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

[UnitOfWork]
public class DefectService : BaseEntityWithIdService<TestManagementDbContext, DefectEntity, DefectDto>, IDefectService
{
    private readonly ConnectorDefectService _connectorDefectService;
    /// <summary>
    /// Context-data key written by OnAfterPatch and read back in PatchAsync to fill the returned
    /// link fields.
    /// </summary>
    private const string SyncedDefectContextKey = "SyncedDefect";

    public DefectService(IDbContextProvider<TestManagementDbContext> dbContextProvider,
        IServiceUtilities<ConnectorDefectService> serviceUtilities) : base(dbContextProvider, serviceUtilities)
    {
        // The connector service is built from the same DbContext provider and utilities, so its
        // work targets the same database context.
        _connectorDefectService = new(dbContextProvider, serviceUtilities);
    }

    public Task<bool> CheckIfExistsAsync(Guid defectId)
    {
        return CheckEntityExistsAsync(defectId);
    }

    public Task<DefectDto> GetAsync(Guid defectId, bool throwNotFound = true)
    {
        return GetEntityAsDtoByIdAsync(defectId, throwNotFound);
    }

    public async Task<DefectDto> CreateAsync(CreateDefect createDefect)
    {
        var defect = await CreateEntityAsync(createDefect);
        return MapToDto(defect);
    }

    public async Task UpdateDefectSyncStatusAsync(UpdateDefectSyncStatus updateDefectSync)
    {
        using var uow = CreateTransactionUow();
        var defect = await FindEntityByIdAsync(updateDefectSync.Id);
        // A missing defect only logs a warning and returns before CompleteAsync, so nothing is
        // committed.
        if (defect == null)
        {
            _logger.LogWarning("Defect not found in db: {}", updateDefectSync.Id);
            return;
        }

        defect.SyncStatus = updateDefectSync.SyncStatus;
        defect.SyncTimeStamp = DateTime.UtcNow;
        // The status and timestamp changes are persisted only when the unit of work completes.
        await uow.CompleteAsync(CancellationToken);
    }

    public Task<ConnectorDefectDto> CreateConnectorDefectAsync(CreateConnectorDefect createConnectorDefect)
    {
        return _connectorDefectService.CreateAsync(createConnectorDefect);
    }

    public Task<ConnectorDefectDto> GetConnectorDefectByDefectIdAsync(Guid defectId, bool throwNotFound = true)
    {
        return _connectorDefectService.GetByDefectIdAsync(defectId, throwNotFound);
    }

    public Task<IEnumerable<ConnectorDefectDto>> GetConnectorDefectsByDefectIdsAsync(IEnumerable<Guid> defectIds)
    {
        return _connectorDefectService.GetAllByDefectIdsAsync(defectIds);
    }

    public Task DeleteAsync(DeleteDefect deleteDefect)
    {
        return DeleteEntityAsync(deleteDefect, deleteDefect.Id);
    }

    public async Task BulkDeleteAsync(IEnumerable<Guid> defectIds)
    {
        using var uow = CreateTransactionUow();
        // Connector records are removed first within the same transaction, so the defects are
        // deleted after their links. Ids with no matching defect are simply skipped by the filter
        // below.
        await _connectorDefectService.BulkDeleteByDefectIdsAsync(defectIds);

        var entitiesToDelete = GetQueryable().Where(x => defectIds.Contains(x.Id));
        GetEntitySet().RemoveRange(entitiesToDelete);
        await uow.CompleteAsync(CancellationToken);
    }

    public async Task<PagingModel<DefectDto>> GetAllAsync(DefectsRequestModel requestModel)
    {
        _logger.LogDebug("GetAsync {}", requestModel);

        // The query is not executed here; PagingSkipTakeAsync applies skip and top, runs it and
        // maps the rows to DTOs.
        var testCases = FetchDefectsAndSort(requestModel);

        return await PagingModel<DefectDto>.PagingSkipTakeAsync(
            _mapper,
            testCases,
            top: requestModel.Top,
            skip: requestModel.Skip,
            CancellationToken);
    }

    private IQueryable<DefectEntity> FetchDefectsAndSort(DefectsRequestModel requestModel)
    {
        // ProjectId must be set, since reading .Value on an empty nullable throws.
        var query = GetQueryable()
            .Where(tc => tc.ProjectId == requestModel.ProjectId.Value);

        // With no OrderBy text the query is left unsorted and rows come back in database order.
        if (!string.IsNullOrWhiteSpace(requestModel.OrderBy))
        {
            query = query.Sort(requestModel.OrderBy);
        }

        return query;
    }

    public async Task<DefectDto> PatchAsync(Patch<DefectDto> patchDefect)
    {
        // The DTO patch is first mapped to the priority-and-status patch type and then to an
        // entity patch, and only the result is applied to the entity.
        var patchPriorityAndStatus = _mapper.Map<JsonPatchDocument<UpdateDefectPriorityAndStatus>>(patchDefect.PatchDocument);
        var patcher = _mapper.Map<JsonPatchDocument<DefectEntity>>(patchPriorityAndStatus);

        var entity = await PatchEntityAsync(patchDefect, patcher, patchDefect.Id);

        var returnValue = _mapper.Map<DefectDto>(entity);

        var connectorDefect = GetContextDataOrDefault<ConnectorDefectDto>(SyncedDefectContextKey);
        // With no connector record in context, Link and LinkLabel stay null.
        returnValue.Link = connectorDefect?.ExternalLink;
        returnValue.LinkLabel = connectorDefect?.ExternalKey;

        return returnValue;
    }

    protected override async Task OnAfterPatch(DefectEntity entity, ICommand command, JsonPatchDocument<DefectEntity> patch)
    {
        var patchDefectCmd = command as Patch<DefectDto>;
        var connectorDefect = await GetConnectorDefectByDefectIdAsync(patchDefectCmd.Id, throwNotFound: false);

        // Link and label are read from the original DTO patch, because the entity patch built in
        // PatchAsync is not used to carry them.
        bool linkValueUpdated = patchDefectCmd.PatchDocument.TryGetPatchedValue(d => d.Link, out string link);
        bool linkLabelValueUpdated = patchDefectCmd.PatchDocument.TryGetPatchedValue(d => d.LinkLabel, out string linkLabel);

        if (linkValueUpdated || linkLabelValueUpdated)
        {
            // When no connector record exists, either value fills both fields. For example,
            // patching only LinkLabel to "ABC-1" gives ExternalLink and ExternalKey both "ABC-1".
            if (connectorDefect == null)
            {
                var createConnectorDefect = new CreateConnectorDefect
                {
                    ExternalLink = linkValueUpdated ? link : linkLabel, //linkValue is required, so we use linkLabel if linkValue doesn't exist
                    ExternalKey = linkLabelValueUpdated ? linkLabel : link,
                    DefectId = patchDefectCmd.Id
                }.UseCommandContext(_operationContextAccessor);
                connectorDefect = await CreateConnectorDefectAsync(createConnectorDefect);
            }
            else if ((linkValueUpdated && connectorDefect.ExternalLink != link) || (linkLabelValueUpdated && connectorDefect.ExternalKey != linkLabel))
            {
                var updateConnectorDefect = new UpdateConnectorDefect
                {
                    ExternalLink = linkValueUpdated ? link : connectorDefect.ExternalLink,
                    ExternalKey = linkLabelValueUpdated ? linkLabel : connectorDefect.ExternalKey,
                    Id = connectorDefect.Id,
                }.UseCommandContext(_operationContextAccessor);
                connectorDefect = await _connectorDefectService.UpdateAsync(updateConnectorDefect);
            }

            // This runs whenever link or label appears in the patch, even if nothing changed, so
            // the defect is still marked Updated.
            entity.SyncStatus = SyncStatus.Updated;
            entity.SyncTimeStamp = DateTime.UtcNow;
        }

        // The key is set on every patch, even when connectorDefect is null, so PatchAsync always
        // reads this call's result.
        SetContextData(SyncedDefectContextKey, connectorDefect);
    }

    protected override Task OnBeforeDelete(DefectEntity entity, ICommand command)
    {
        // The defect's connector record is removed before the defect itself is deleted.
        return _connectorDefectService.DeleteByDefectIdAsync(entity.Id);
    }

    public async Task<IEnumerable<DefectDto>> GetDefectsByTestCaseIdsAsync(IEnumerable<Guid> testCaseIds)
    {
        var testCaseLogsQuery = GetQueryable<TestCaseLogEntity>();
        var defectsQuery = GetQueryable<DefectEntity>();

        // Defects are reached through test case logs, so a defect referenced by several matching
        // logs appears once per log. Results are ordered by defect creation time, oldest first.
        var defectsWithContext = await testCaseLogsQuery
            .Join(defectsQuery, testCaseLog => testCaseLog.DefectId, defect => defect.Id,
                (testCaseLog, defect) => new { testCaseLog, defect })
            .Where(x => testCaseIds.Contains(x.testCaseLog.TestCaseId))
            .OrderBy(x => x.defect.Created)
            .Select(x => x.defect).ToListAsync(CancellationToken);

        return _mapper.Map<IEnumerable<DefectDto>>(defectsWithContext);
    }
}
