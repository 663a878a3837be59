/*
 * Stores Jira defects and their links to requirements, building on a base entity service that
 * creates, updates and maps defects. The create and update hooks stamp each defect with the
 * current UTC time before handing off to the base hook. Requirement links are added inside an
 * explicit transaction unit of work, one row per requirement id. Deleting by connection removes
 * link rows first and then defects, each with its own save, and every database call uses the
 * request's cancellation token.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Jira.Connector.Domain;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Jira.Connector.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;
using Microsoft.EntityFrameworkCore;

namespace UiPath.TestManagementHub.Jira.Connector.Services.Impl;

/// <summary>
/// Because the automatic unit of work is off, link creation opens its own transaction unit of work
/// to group its inserts.
/// </summary>
[UnitOfWork(false, "Disabled because of outgoing http calls inside the same request")]
public class JiraDefectService : BaseEntityWithIdService<JiraConnectorDbContext, JiraDefectEntity, JiraDefectDto>, IJiraDefectService
{
    public JiraDefectService(IDbContextProvider<JiraConnectorDbContext> dbContextProvider, IServiceUtilities<JiraDefectService> serviceUtilities) : base(dbContextProvider, serviceUtilities)
    {
    }

    protected override string ErrorMessageNotFound => ErrorCodes.NotFound_JiraDefect;

    protected override Task OnBeforeCreate(JiraDefectEntity entity, ICommand command)
    {
        // Every new defect gets a UTC sync time, then the base hook runs.
        entity.SyncTimestamp = DateTime.UtcNow;

        return base.OnBeforeCreate(entity, command);
    }

    public async Task<JiraDefectDto> CreateJiraDefectAsync(CreateJiraDefect createJiraDefect)
    {
        var jiraDefectEntity = await CreateEntityAsync(createJiraDefect);
        return MapToDto(jiraDefectEntity);
    }

    public async Task<IEnumerable<JiraDefectRequirementDto>> CreateJiraDefectRequirementLinksAsync(CreateJiraDefectRequirements createJiraDefectRequirements)
    {
        _logger.LogInformation($"{nameof(CreateJiraDefectRequirementLinksAsync)} {createJiraDefectRequirements}");

        using IUnitOfWork uow = CreateTransactionUow();

        // One link row is built per requirement id, for example three ids give three rows sharing
        // the same defect and connection; an empty id list adds nothing and returns an empty
        // result.
        List<JiraDefectRequirementEntity> jiraDefectRequirementEntities = [];
        foreach (var requirementGuid in createJiraDefectRequirements.RequirementIds)
        {
            var entity = new JiraDefectRequirementEntity
            {
                DefectId = createJiraDefectRequirements.DefectId,
                ConnectionId = createJiraDefectRequirements.ConnectionId,
                RequirementId = requirementGuid,
            }.WithTenantId(_operationContextAccessor);

            jiraDefectRequirementEntities.Add(entity);
        }

        var dbContext = GetDbContext();
        await dbContext.AddRangeAsync(jiraDefectRequirementEntities, _operationContextAccessor.CancellationToken);
        // The rows are committed only when the unit of work completes, after all of them have been
        // added.
        await uow.CompleteAsync(_operationContextAccessor.CancellationToken);

        return _mapper.Map<IEnumerable<JiraDefectRequirementDto>>(jiraDefectRequirementEntities);
    }

    public async Task DeleteJiraDefectsByConnectionIdAsync(Guid connectionId)
    {
        // Links go first so no link row is left for a defect already deleted; the two steps save
        // separately, so a failure in the second leaves the links removed while the defects
        // remain.
        await DeleteJiraDefectRequirementsByConnectionId(connectionId);
        await DeleteJiraDefectsByConnectionId(connectionId);
    }

    public async Task<IEnumerable<JiraDefectRequirementDto>> GetJiraDefectRequirementLinksAsync(Guid defectId, Guid connectionId)
    {
        // Matches on both defect and connection, giving an empty list when none match.
        var entities = await GetDbContext().DefectRequirements
            .Where(x => x.DefectId == defectId && x.ConnectionId == connectionId)
            .ToListAsync(_operationContextAccessor.CancellationToken);

        return _mapper.Map<IEnumerable<JiraDefectRequirementDto>>(entities);
    }

    protected override Task OnBeforeUpdate(JiraDefectEntity entity, ICommand command)
    {
        // Updates refresh the sync time in the same way as creates.
        entity.SyncTimestamp = DateTime.UtcNow;

        return base.OnBeforeUpdate(entity, command);
    }

    public async Task<JiraDefectDto> UpdateJiraDefectAsync(UpdateJiraDefect updateJiraDefect)
    {
        // The command's Id selects the defect to update.
        var jiraDefectEntity = await UpdateEntityAsync(updateJiraDefect, updateJiraDefect.Id);
        return MapToDto(jiraDefectEntity);
    }

    private async Task DeleteJiraDefectRequirementsByConnectionId(Guid connectionId)
    {
        var dbContext = GetDbContext();
        var defectRequirementsToDelete = await dbContext.DefectRequirements
            .Where(x => x.ConnectionId == connectionId)
            .ToListAsync(_operationContextAccessor.CancellationToken);

        // Nothing matched, so the save is skipped.
        if (!defectRequirementsToDelete.Any())
        {
            return;
        }

        dbContext.DefectRequirements.RemoveRange(defectRequirementsToDelete);

        await dbContext.SaveChangesAsync(_operationContextAccessor.CancellationToken);
    }

    private async Task DeleteJiraDefectsByConnectionId(Guid connectionId)
    {
        var dbContext = GetDbContext();
        // Defects are found through the base query but removed through the context's defect set.
        var defectsToDelete = await GetQueryable()
            .Where(x => x.ConnectionId == connectionId)
            .ToListAsync(_operationContextAccessor.CancellationToken);

        if (!defectsToDelete.Any())
        {
            return;
        }

        dbContext.Defects.RemoveRange(defectsToDelete);

        await dbContext.SaveChangesAsync(_operationContextAccessor.CancellationToken);
    }
}
