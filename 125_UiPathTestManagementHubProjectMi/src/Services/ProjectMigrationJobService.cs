/*
 * Manages project import and export migration jobs stored through EF Core. It creates jobs after
 * checking that the project exists and, for exports, that the caller may export it. It updates
 * jobs by merging the request with the stored row so fields never regress, and it returns
 * filtered, paged job lists. It also selects which jobs are due for execution or purge under the
 * configured concurrency and timeout limits. Most database and project-service calls run inside
 * Retry.IfThrowsAsync and pass results out through captured locals. After an update, the job's
 * cached DTO is evicted from the shared memory cache.
 */
using PurgeJobStatus = UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums.PurgeStatus;
using ProjectDto = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.ProjectDto;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using UiPath.Scheduler;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Domain;
using UiPath.TestManagementHub.ProjectMigration.Persistence;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon.Service;
using static System.DateTime;

namespace UiPath.TestManagementHub.ProjectMigration.Services;

[UnitOfWork(true, null)]
public class ProjectMigrationJobService : BaseEntityWithIdService<ProjectMigrationDbContext, ProjectMigrationJobEntity, ProjectMigrationJobDto>, IProjectMigrationJobService
{
    /// <summary>
    /// Supplies the timeouts, in minutes and seconds, and the running-job caps used by
    /// GetAllJobsToExecuteAsync and GetAllJobsToPurgeAsync.
    /// </summary>
    private readonly ProjectMigrationConfiguration _projectMigrationConfiguration;
    /// <summary>
    /// Used here only to evict a job's cached DTO after UpdateJobAsync writes the row.
    /// </summary>
    private readonly IMemoryCache _memoryCache;
    /// <summary>
    /// Used to look up projects before creating a job, and to reactivate a project when a web
    /// request expires its job.
    /// </summary>
    private readonly IProjectService _projectService;
    private readonly IProjectPermissionService _projectPermissionService;

    public ProjectMigrationJobService(
        IDbContextProvider<ProjectMigrationDbContext> dbContextProvider,
        IServiceUtilities<ProjectMigrationJobService> serviceUtilities,
        IOptions<ProjectMigrationConfiguration> projectMigrationConfiguration,
        IMemoryCache memoryCache,
        IProjectService projectService,
        IProjectPermissionService projectPermissionService) : base(dbContextProvider, serviceUtilities)
    {
        // IOptions.Value is read once here, so later configuration reloads are not seen by this
        // instance.
        _projectMigrationConfiguration = projectMigrationConfiguration.Value;
        _memoryCache = memoryCache;
        _projectService = projectService;
        _projectPermissionService = projectPermissionService;
    }

    #region Public methods

    /// <summary>
    /// The existence check runs first, so a missing project yields NotFound even for an
    /// unauthorised export. Only Export jobs require owner or admin rights; any other job type is
    /// created for any caller once the project exists.
    /// </summary>
    public async Task<ProjectMigrationJobDto> CreateJobAsync(CreateProjectMigrationJob request)
    {
        var projectExists = await CheckProjectExistanceAsync(request.ProjectId);
        if (!projectExists)
        {
            throw new CustomInvalidOperationException(Common.Exceptions.ApplicationErrorCode.NotFound, ErrorCodes.NotFound_Project);
        }

        if (request.Type == MigrationJobType.Export && !await IsProjectOwnerOrAdmin(request.ProjectId))
        {
            throw new CustomForbiddenException(Common.Exceptions.ApplicationErrorCode.Forbidden, ErrorCodes.Validation_ProjectExport_Forbidden);
        }
        
        // Stays null until the retried lambda completes, then holds the DTO from the attempt that
        // succeeded.
        ProjectMigrationJobDto createdJob = null;
        await Retry.IfThrowsAsync(async () =>
        {
            var createdEntity = await CreateEntityAsync(request);
            createdJob = MapToDto(createdEntity);
        }, _logger);

        return createdJob;
    }

    /// <summary>
    /// The cache entry is evicted only after the retried update returns. If the update throws out
    /// of Retry, the cached DTO is left in place.
    /// </summary>
    public async Task<ProjectMigrationJobDto> UpdateJobAsync(UpdateProjectMigrationJob request)
    {
        ProjectMigrationJobDto updatedJob = null;
        await Retry.IfThrowsAsync(async () =>
        {
            var updatedEntity = await UpdateEntityAsync(request, request.Id, true);
            updatedJob = MapToDto(updatedEntity);
        }, _logger);
        
        // The key is derived from the job id string through GetKeyName<ProjectMigrationJobDto>, so
        // any cache writer must use the same helper for this eviction to hit.
        MemoryCacheHelper.RemoveKeyFromCache(_memoryCache, MemoryCacheHelper.GetKeyName<ProjectMigrationJobDto>(request.Id.ToString()));

        return updatedJob;
    }
    
    /// <summary>
    /// Ids are unique per row, so the OrderBy only fixes which row FirstOrDefault takes. When
    /// nothing matches, null is what gets passed to MapToDto.
    /// </summary>
    public async Task<ProjectMigrationJobDto> GetByIdAsync(Guid jobId)
    {
        ProjectMigrationJobDto migrationJob = null;
        await Retry.IfThrowsAsync(async () =>
        {
            var jobs = await GetQueryable()
                .Where(job => job.Id == jobId)
                .OrderBy(job => job.Created)
                .ToListAsync(CancellationToken);
            migrationJob = MapToDto(jobs.FirstOrDefault());

        }, _logger);

        return migrationJob;
    }

    /// <summary>
    /// Each Add*Filter helper appends a predicate only when its request field is set. The
    /// predicates are chained with Where, so they combine with AND, and an empty list returns every
    /// job. Sorting is applied only when OrderBy is given; otherwise the database decides the order
    /// before Top/Skip paging.
    /// </summary>
    public async Task<PagingModelDto<ProjectMigrationJobDto>> GetAsync(ProjectMigrationJobRequestModel request)
    {
        PagingModelDto<ProjectMigrationJobDto> projectMigrationJobs = null;
        
        var conditions = new List<Expression<Func<ProjectMigrationJobEntity, bool>>>();

        AddJobStatusFilter(request, conditions);
        AddJobTypeFilter(request, conditions);
        AddPackageNameFilter(request, conditions);
        AddSchemaVersionFilter(request, conditions);
        AddTMPackageIdFilter(request, conditions);
        AddProjectIdFilter(request, conditions);
        AddCreatedByFilter(request, conditions);
        AddSearchFilter(request, conditions);
        await Retry.IfThrowsAsync(async () =>
        {
            var migrationJobs = GetQueryable();
            foreach (var condition in conditions)
            {
                migrationJobs = migrationJobs.Where(condition);
            }

            if (!request.OrderBy.IsNullOrWhiteSpace())
            {
                migrationJobs = migrationJobs.Sort(request.OrderBy);
            }

            projectMigrationJobs = (await PagingModel<ProjectMigrationJobDto>.PagingSkipTakeAsync<ProjectMigrationJobEntity>(
                    _mapper,
                    migrationJobs,
                    request.Top,
                    request.Skip,
                    CancellationToken))
                .AsPagingResponse();

        }, _logger);

        return projectMigrationJobs;
    }

    /// <summary>
    /// Loads every Ready, InProgress and Queued job, then decides in memory how many slots are free
    /// and which jobs fill them. For example, with a cap of 3, an import timeout of 60 and a delta
    /// of 10, take one import started 20 minutes ago, one Ready job, one Queued import created 30
    /// minutes ago and one import started 75 minutes ago. That counts 1 running job and returns up
    /// to 2 of the other three, oldest first.
    /// </summary>
    public async Task<IEnumerable<ProjectMigrationJobDto>> GetAllJobsToExecuteAsync()
    {
        var candidateJobs = await GetQueryable<ProjectMigrationJobEntity>()
            .Where(job => job.Status == MigrationJobStatus.Ready
                          || job.Status == MigrationJobStatus.InProgress
                          || job.Status == MigrationJobStatus.Queued)
            .ToListAsync(CancellationToken);
        
        // With no candidates there is no running count to compute, so this returns early.
        if (!candidateJobs.Any())
        {
            return Enumerable.Empty<ProjectMigrationJobDto>();
        }

        // A job counts as running only while it is InProgress and still inside its type's handler
        // timeout measured from ExecutionStarted. Once past the timeout it no longer occupies a
        // slot.
        var runningJobsCount = candidateJobs
                                   .Count(job => job.Status == MigrationJobStatus.InProgress
                                                 && ((job.Type == MigrationJobType.Import && UtcNow < job.ExecutionStarted.Value.AddMinutes(_projectMigrationConfiguration.ImportHandlerTimeoutInMinutes))
                                                     || (job.Type == MigrationJobType.Export && UtcNow < job.ExecutionStarted.Value.AddMinutes(_projectMigrationConfiguration.ExportHandlerTimeoutInMinutes))));
        
        // When all slots are taken, nothing is handed out, not even stuck or timed-out jobs.
        if (runningJobsCount >= _projectMigrationConfiguration.MaxRunningProjectMigrationJobCount)
        {
            return Enumerable.Empty<ProjectMigrationJobDto>();
        }
        
        var readyJobs = candidateJobs
                            .Where(job => job.Status == MigrationJobStatus.Ready);
        // A Queued job is treated as stuck once it is older than a quarter of its handler timeout,
        // measured from Created. Integer division applies, so a 60-minute timeout gives 15 minutes
        // and a 3-minute timeout gives 0.
        var stuckQueuedJobs = candidateJobs
                            .Where(job => job.Status == MigrationJobStatus.Queued 
                                       && (job.Type == MigrationJobType.Import && UtcNow > job.Created.AddMinutes(_projectMigrationConfiguration.ImportHandlerTimeoutInMinutes / 4)
                                                                                || job.Type == MigrationJobType.Export && UtcNow > job.Created.AddMinutes(_projectMigrationConfiguration.ExportHandlerTimeoutInMinutes / 4)));
        // An InProgress job is picked up again only after the timeout plus
        // BackgroundTaskTimeoutDeltaInMinutes. Between timeout and timeout plus delta (60 to 70
        // minutes in the example), the job neither holds a slot nor is re-run.
        var processingJobs = candidateJobs
                                .Where(job => (job.Status == MigrationJobStatus.InProgress
                                               && (job.Type == MigrationJobType.Import && UtcNow > job.ExecutionStarted.Value.AddMinutes(_projectMigrationConfiguration.ImportHandlerTimeoutInMinutes + _projectMigrationConfiguration.BackgroundTaskTimeoutDeltaInMinutes)
                                                                                       || job.Type == MigrationJobType.Export && UtcNow > job.ExecutionStarted.Value.AddMinutes(_projectMigrationConfiguration.ExportHandlerTimeoutInMinutes + _projectMigrationConfiguration.BackgroundTaskTimeoutDeltaInMinutes))));

        // Oldest jobs by Created win the free slots. Take receives the cap minus the running
        // count, which is at least 1 because of the earlier guard.
        var jobsToExecute = readyJobs
                            .Concat(stuckQueuedJobs)
                            .Concat(processingJobs)
                            .OrderBy(job => job.Created)
                            .Take(_projectMigrationConfiguration.MaxRunningProjectMigrationJobCount - runningJobsCount);

        return _mapper.Map<IEnumerable<ProjectMigrationJobDto>>(jobsToExecute);
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so a job qualifies in two ways. The first is a purge
    /// NotStarted with status Completed, Expired or Failed, or Downloaded more than 1440 minutes
    /// (24 hours) after creation. The second is a purge still InProgress whose row has not been
    /// updated within PurgeHandlerTimeoutInSeconds.
    /// </summary>
    public async Task<IEnumerable<ProjectMigrationJobDto>> GetAllJobsToPurgeAsync()
    {
        var candidateJobs = await GetQueryable<ProjectMigrationJobEntity>()
            .Where(job => job.PurgeStatus == PurgeJobStatus.NotStarted 
                          && (job.Status == MigrationJobStatus.Completed 
                              || job.Status == MigrationJobStatus.Expired 
                              || job.Status == MigrationJobStatus.Failed 
                              || job.Status == MigrationJobStatus.Downloaded && UtcNow >= job.Created.AddMinutes(1440))
                          || job.PurgeStatus == PurgeJobStatus.InProgress 
                          && UtcNow >= job.Updated.AddSeconds(_projectMigrationConfiguration.PurgeHandlerTimeoutInSeconds))
            .OrderBy(job => job.Created)
            .ToListAsync(CancellationToken);
        
        if (!candidateJobs.Any())
        {
            return Enumerable.Empty<ProjectMigrationJobDto>();
        }

        // Unlike execution, in-progress purges are not subtracted, so up to
        // MaxRunningPurgeJobCount oldest jobs are returned on every call.
        return _mapper.Map<IEnumerable<ProjectMigrationJobDto>>(candidateJobs.Take(_projectMigrationConfiguration.MaxRunningPurgeJobCount));
    }

    protected override async Task OnAfterUpdate(ProjectMigrationJobEntity entity, ICommand command)
    {
        // A command that is not an UpdateProjectMigrationJob becomes null here, and the property
        // pattern below then simply fails.
        var request = command as UpdateProjectMigrationJob;
        // Only an expiry coming from a web request reactivates the project. Expiries set by other
        // callers leave the project untouched.
        if (request is { IsWebRequest: true, Status: MigrationJobStatus.Expired })
        {
            // A fresh CorrelationId is generated for each reactivation call.
            var updateCommand = new UpdateProject
            {
                Id = request.ProjectId,
                IsActive = true,
                CorrelationId = Guid.NewGuid(),
            };
            await Retry.IfThrowsAsync(async () =>
            {
                await _projectService.UpdateAsync(updateCommand);
            }, _logger);
        }
    }
    /// <summary>
    /// Merges the incoming command with the stored entity, so unspecified fields keep their current
    /// values and progress fields only move forward. The command object itself is mutated before
    /// mapping.
    /// </summary>
    protected override Task OnBeforeUpdateAndMap(ProjectMigrationJobEntity entity, ICommand command)
    {
        var request = command as UpdateProjectMigrationJob;
        // Relies on the numeric order of MigrationJobStatus, so a request with a lower status
        // value is rejected unless SkipStatusCheck is set.
        if (!request.SkipStatusCheck && request.Status < entity.Status)
        {
            throw new CustomInvalidOperationException(Common.Exceptions.ApplicationErrorCode.NotFound, string.Format(
                CultureInfo.InvariantCulture, ErrorCodes.InvalidOperation_ProjectMigrationJob_Invalid_Status_Update, entity.Status.ToString(), request.Status.ToString()));
        }

        // ProjectId is always taken from the stored job, so a hook that reads request.ProjectId
        // from this command targets the job's own project, whatever the caller sent.
        request.ProjectId = entity.ProjectId;

        // A lower purge status is silently raised to the stored one instead of throwing, so purge
        // progress never moves backwards.
        if (request.PurgeStatus < entity.PurgeStatus)
        {
            request.PurgeStatus = entity.PurgeStatus;
        }
        
        if (request.Status == MigrationJobStatus.None)
        {
            request.Status = entity.Status;
        }

        // A missing timestamp keeps the stored value rather than clearing it. The same applies to
        // ExecutionFinished below.
        if (!request.ExecutionStarted.HasValue)
        {
            request.ExecutionStarted = entity.ExecutionStarted;
        }

        if (!request.ExecutionFinished.HasValue)
        {
            request.ExecutionFinished = entity.ExecutionFinished;
        }

        // The retry count keeps the larger of the stored and requested values, so it cannot
        // decrease.
        if (entity.RetryCount > request.RetryCount)
        {
            request.RetryCount = entity.RetryCount; 
        }

        if (request.Details.IsNullOrWhiteSpace())
        { 
            request.Details = entity.Details;
        }

        // When no manifest is sent, one is rebuilt from the entity columns. A null ChunkSize or
        // PackageSize becomes 0, and a null TMPackageId becomes Guid.Empty.
        request.Manifest ??= new ManifestDto
        {
            ChunkSize = entity.ChunkSize ?? 0,
            ObjectCountDetails = entity.ObjectCountDetails,
            PackageName = entity.PackageName,
            PackageSize = entity.PackageSize ?? 0,
            ProjectDetails = entity.ProjectDetails,
            SchemaVersion = entity.SchemaVersion,
            TMPackageId = entity.TMPackageId ?? Guid.Empty
        };
        
        return base.OnBeforeUpdate(entity, command);
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Every filter helper captures the request in its expression, so the request's value is read
    /// when the query is translated, not when the helper runs.
    /// </summary>
    private static void AddJobStatusFilter(ProjectMigrationJobRequestModel request, List<Expression<Func<ProjectMigrationJobEntity, bool>>> conditions)
    {
        if (request.JobStatus.HasValue)
        {
            Expression<Func<ProjectMigrationJobEntity, bool>> jobStatusCondition = job => job.Status == request.JobStatus.Value;
            
            conditions.Add(jobStatusCondition);
        }
    }

    private static void AddJobTypeFilter(ProjectMigrationJobRequestModel request, List<Expression<Func<ProjectMigrationJobEntity, bool>>> conditions)
    {
        if (request.Type.HasValue)
        {
            Expression<Func<ProjectMigrationJobEntity, bool>> jobTypeCondition = job => job.Type == request.Type.Value;
            
            conditions.Add(jobTypeCondition);
        }
    }

    private static void AddPackageNameFilter(ProjectMigrationJobRequestModel request, List<Expression<Func<ProjectMigrationJobEntity, bool>>> conditions)
    {
        // Null, empty or whitespace names add no filter. The match is exact equality, unlike the
        // substring search in AddSearchFilter.
        if (!request.PackageName.IsNullOrWhiteSpace())
        {
            Expression<Func<ProjectMigrationJobEntity, bool>> packageNameCondition = job => job.PackageName == request.PackageName;
            
            conditions.Add(packageNameCondition);
        }
    }
    private static void AddSchemaVersionFilter(ProjectMigrationJobRequestModel request, List<Expression<Func<ProjectMigrationJobEntity, bool>>> conditions)
    {
        // Skipped for blank values. Otherwise it requires an exact schema version string.
        if (!request.SchemaVersion.IsNullOrWhiteSpace())
        {
            Expression<Func<ProjectMigrationJobEntity, bool>> schemaVersionCondition = job => job.SchemaVersion == request.SchemaVersion;
            
            conditions.Add(schemaVersionCondition);
        }
    }

    private static void AddTMPackageIdFilter(ProjectMigrationJobRequestModel request, List<Expression<Func<ProjectMigrationJobEntity, bool>>> conditions)
    {
        if (request.TMPackageId.HasValue)
        {
            Expression<Func<ProjectMigrationJobEntity, bool>> tmPackageIdCondition = job => job.TMPackageId == request.TMPackageId.Value;
            
            conditions.Add(tmPackageIdCondition);
        }
    }

    private static void AddProjectIdFilter(ProjectMigrationJobRequestModel request, List<Expression<Func<ProjectMigrationJobEntity, bool>>> conditions)
    {
        if (request.ProjectId.HasValue)
        {
            // Filters on the job's ProjectId despite the variable name.
            Expression<Func<ProjectMigrationJobEntity, bool>> projectTypeCondition = job => job.ProjectId == request.ProjectId.Value;
            
            conditions.Add(projectTypeCondition);
        }
    }

    private static void AddCreatedByFilter(ProjectMigrationJobRequestModel request, List<Expression<Func<ProjectMigrationJobEntity, bool>>> conditions)
    {
        if (request.CreatedBy.HasValue)
        {
            Expression<Func<ProjectMigrationJobEntity, bool>> createdByCondition = job => job.CreatedBy == request.CreatedBy.Value;
            
            conditions.Add(createdByCondition);
        }
    }
    
    private static void AddSearchFilter(ProjectMigrationJobRequestModel request, List<Expression<Func<ProjectMigrationJobEntity, bool>>> conditions)
    {
        // Matches jobs whose PackageName contains Search anywhere; IndexOf returning 0 or more
        // means the text was found.
        if (!request.Search.IsNullOrWhiteSpace())
        {
            Expression<Func<ProjectMigrationJobEntity, bool>>
                searchCondition = job => job.PackageName.IndexOf(request.Search) >= 0;
            
            conditions.Add(searchCondition);
        }
    }

    /// <summary>
    /// A project counts as existing when the project service returns a non-null DTO after retries.
    /// </summary>
    private async Task<bool> CheckProjectExistanceAsync(Guid projectId)
    {
        var project = await GetProjectAsync(projectId);
        
        return project is not null;
    }
    private async Task<ProjectDto> GetProjectAsync(Guid projectId)
    {
        ProjectDto tmProject = null;
        // The lookup is retried on exceptions. tmProject stays null unless an attempt returns a
        // project.
        await Retry.IfThrowsAsync(async () =>
        {
            tmProject = await _projectService.GetByIdAsync(projectId);
        }, _logger);

        return tmProject;
    }

    /// <summary>
    /// The || short-circuits, so admins are accepted without calling the permission service;
    /// everyone else must be the project's owner.
    /// </summary>
    private async Task<bool> IsProjectOwnerOrAdmin(Guid projectId) => 
        _operationContextAccessor.OperationContext.UserContext.IsAdmin 
        || await _projectPermissionService.IsProjectOwnerAsync(projectId);
    

    #endregion
}
