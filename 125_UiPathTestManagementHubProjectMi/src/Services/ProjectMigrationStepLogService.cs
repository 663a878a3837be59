/*
 * Stores, queries and deletes migration step log rows and returns them as DTOs, using the base
 * entity service's create, update and delete helpers and its own filtered, paged query. Most
 * operations run inside Retry wrappers that receive _logger. The bulk delete by job goes straight
 * through the injected ProjectMigrationDbContext instead. The overridden OnBeforeCreate and
 * OnBeforeUpdate hooks stamp UTC timestamps on the entity before handing off to the base hooks.
 * Query filters are built as expression trees so they compose into one database query.
 */
using AutoMapper;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Domain;
using UiPath.TestManagementHub.ProjectMigration.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using System.Linq.Expressions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.Sorting;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.ProjectMigration.Services;

[UnitOfWork]
public class ProjectMigrationStepLogService : BaseEntityWithIdService<ProjectMigrationDbContext, ProjectMigrationStepLogEntity, ProjectMigrationStepLogDto>, IProjectMigrationStepLogService
{
    /// <summary>
    /// This context is injected separately from the base class's provider, and only
    /// DeleteAllByMigrationJobId uses it.
    /// </summary>
    private readonly ProjectMigrationDbContext _projectMigrationDbContext;

    public ProjectMigrationStepLogService(
        IDbContextProvider<ProjectMigrationDbContext> dbContextProvider,
        IServiceUtilities<ProjectMigrationStepLogService> serviceUtilities,
        ProjectMigrationDbContext projectMigrationDbContext)
        : base(dbContextProvider, serviceUtilities)
    {
        _projectMigrationDbContext = projectMigrationDbContext;
    }

    public async Task<ProjectMigrationStepLogDto> CreateAsync(CreateProjectMigrationStepLog createStepLog)
    {
        // Stays null unless the wrapped delegate reaches the mapping line, in which case the
        // caller receives null.
        ProjectMigrationStepLogDto projectMigrationStepLog = null;

        await Retry.IfThrowsAsync(async () =>
        {
            var stepLog = await CreateEntityAsync(createStepLog);
            projectMigrationStepLog = MapToDto(stepLog);
        }, _logger);

        return projectMigrationStepLog;
    }

    public async Task<PagingModelDto<ProjectMigrationStepLogDto>> GetAsync(ProjectMigrationStepLogRequestModel request)
    {
        PagingModelDto<ProjectMigrationStepLogDto> pagingModelDto = null;
        // Each helper below adds a predicate only when its request field is set, and chained Where
        // calls combine them with AND. For example, a request with ProjectId set and Folder "A"
        // gives two conditions, while a Folder of only spaces adds none.
        var conditions = new List<Expression<Func<ProjectMigrationStepLogEntity, bool>>>();

        AddEntityTypeFilter(request, conditions);
        AddFolderFilter(request, conditions);
        AddFileNameFilter(request, conditions);
        AddProjectIdFilter(request, conditions);
        AddMigrationStepFilter(request, conditions);
        AddProjectMigrationJobIdFilter(request, conditions);

        // The conditions are built once, before the wrapped delegate, which only applies them to a
        // fresh queryable from GetQueryable.
        await Retry.IfThrowsAsync(async () =>
        {
            var stepLogs = GetQueryable();
            foreach (var condition in conditions)
            {
                stepLogs = stepLogs.Where(condition);
            }

            // A blank OrderBy leaves the query with no explicit sort.
            if (!request.OrderBy.IsNullOrWhiteSpace())
            {
                stepLogs = stepLogs.Sort(request.OrderBy);
            }

            // Top and Skip are passed unchanged to the paging helper, which uses _mapper to turn
            // the selected page of entities into DTOs.
            pagingModelDto = (await PagingModel<ProjectMigrationStepLogDto>.PagingSkipTakeAsync(_mapper, stepLogs, request.Top, request.Skip, CancellationToken))
                                        .AsPagingResponse();
        }, _logger);

        return pagingModelDto;
    }

    public async Task DeleteAsync(DeleteProjectMigrationStepLog deleteCommand)
    {
        await Retry.IfThrowsAsync(async () =>
        {
            await DeleteEntityAsync(deleteCommand, deleteCommand.Id);
        }, _logger);
    }

    /// <summary>
    /// Runs synchronously on the injected context instead of the base helpers, so the
    /// OnBeforeCreate and OnBeforeUpdate hooks play no part here.
    /// </summary>
    public void DeleteAllByMigrationJobId(Guid jobId)
    {
        Retry.IfThrows(() =>
        {
            var query = _projectMigrationDbContext.ProjectMigrationStepLogs
                .Where(log => log.ProjectMigrationJobId == jobId);
            // RemoveRange enumerates the query, loading every matching row, and marks each one
            // deleted; with no matches nothing changes. SaveChanges on the next line then writes
            // all the deletes together.
            _projectMigrationDbContext.ProjectMigrationStepLogs.RemoveRange(query);
            _projectMigrationDbContext.SaveChanges();
        }, _logger);
    }

    public async Task<ProjectMigrationStepLogDto> UpdateAsync(UpdateProjectMigrationStepLog updateStepLog)
    {
        // Unlike the other operations, this call runs without a Retry wrapper, and the entity that
        // UpdateEntityAsync returns is mapped directly to the result DTO.
        var stepLog = await UpdateEntityAsync(updateStepLog, updateStepLog.Id);
        return MapToDto(stepLog);
    }

    protected override Task OnBeforeCreate(ProjectMigrationStepLogEntity entity, ICommand command)
    {
        // These are two separate DateTime.UtcNow reads, so Created and Updated on a new row can
        // differ by a few ticks.
        entity.Created = DateTime.UtcNow;
        entity.Updated = DateTime.UtcNow;
        return base.OnBeforeCreate(entity, command);
    }

    protected override Task OnBeforeUpdate(ProjectMigrationStepLogEntity entity, ICommand command)
    {
        // Only Updated is restamped here, so this hook leaves Created untouched.
        entity.Updated = DateTime.UtcNow;
        return base.OnBeforeUpdate(entity, command);
    }

    private static void AddEntityTypeFilter(ProjectMigrationStepLogRequestModel request, List<Expression<Func<ProjectMigrationStepLogEntity, bool>>> conditions)
    {
        // The expression captures request, so request.EntityType.Value is read when the query is
        // translated, not when the filter is added to the list.
        if (request.EntityType.HasValue)
        {
            Expression<Func<ProjectMigrationStepLogEntity, bool>> filter = stepLog => stepLog.EntityType == request.EntityType.Value;
            conditions.Add(filter);
        }
    }

    private static void AddFolderFilter(ProjectMigrationStepLogRequestModel request, List<Expression<Func<ProjectMigrationStepLogEntity, bool>>> conditions)
    {
        if (!request.Folder.IsNullOrWhiteSpace())
        {
            // Folder is compared exactly as given, with no trimming, so " A" is not turned into
            // "A" before matching.
            Expression<Func<ProjectMigrationStepLogEntity, bool>> filter = stepLog => stepLog.Folder == request.Folder;
            conditions.Add(filter);
        }
    }

    private static void AddFileNameFilter(ProjectMigrationStepLogRequestModel request, List<Expression<Func<ProjectMigrationStepLogEntity, bool>>> conditions)
    {
        if (!request.FileName.IsNullOrWhiteSpace())
        {
            Expression<Func<ProjectMigrationStepLogEntity, bool>> filter = stepLog => stepLog.FileName == request.FileName;
            conditions.Add(filter);
        }
    }

    private static void AddProjectIdFilter(ProjectMigrationStepLogRequestModel request, List<Expression<Func<ProjectMigrationStepLogEntity, bool>>> conditions)
    {
        if (request.ProjectId.HasValue)
        {
            Expression<Func<ProjectMigrationStepLogEntity, bool>> filter = stepLog => stepLog.ProjectId == request.ProjectId.Value;
            conditions.Add(filter);
        }
    }

    private static void AddMigrationStepFilter(ProjectMigrationStepLogRequestModel request, List<Expression<Func<ProjectMigrationStepLogEntity, bool>>> conditions)
    {
        // Follows the same skip-if-blank rule as Folder and FileName, applied to the MigrationStep
        // string.
        if (!request.MigrationStep.IsNullOrWhiteSpace())
        {
            Expression<Func<ProjectMigrationStepLogEntity, bool>> filter = stepLog => stepLog.MigrationStep == request.MigrationStep;
            conditions.Add(filter);
        }
    }

    private static void AddProjectMigrationJobIdFilter(ProjectMigrationStepLogRequestModel request, List<Expression<Func<ProjectMigrationStepLogEntity, bool>>> conditions)
    {
        // Filters on the same column that DeleteAllByMigrationJobId deletes by, so with no other
        // filters set this lists the rows that call would remove.
        if (request.ProjectMigrationJobId.HasValue)
        {
            Expression<Func<ProjectMigrationStepLogEntity, bool>> filter = stepLog => stepLog.ProjectMigrationJobId == request.ProjectMigrationJobId.Value;
            conditions.Add(filter);
        }
    }
}
