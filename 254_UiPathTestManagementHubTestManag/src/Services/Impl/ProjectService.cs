/*
 * Implements project create, read, update and delete on top of a generic entity service base
 * class, which drives the create, update and delete flows and calls the OnBefore and OnAfter hooks
 * overridden here. Creation rejects duplicate prefixes, then tries to assign an owner, creates
 * project settings and publishes an event. Reads trim the result to projects the caller may see:
 * service-to-service calls and admins see everything, while other users lose projects that have
 * authorization enabled and are not in their permitted set. Deletion removes settings and marks
 * the project's connectors deleted before the base class deletes the project, and the project's
 * permissions are removed afterwards.
 */
using AutoMapper;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using System;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.Common.Exceptions;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    [UnitOfWork]
    public class ProjectService : BaseEntityWithIdService<TestManagementDbContext, ProjectEntity, ProjectDto>, IProjectService
    {
        private readonly IProjectSettingsService _projectSettingsService;
        private readonly IProjectPermissionService _projectPermissionService;
        private readonly IConnectorService _connectorService;
        private readonly IFeatureFlagService _featureFlagService;

        /// <summary>
        /// Returned by the base class as the error code when a project lookup by id finds nothing.
        /// </summary>
        protected override string ErrorMessageNotFound
        {
            get => ErrorCodes.NotFound_Project;
        }

        public ProjectService(IDbContextProvider<TestManagementDbContext> dbContextProvider,
            IServiceUtilities<ProjectService> serviceUtilities,
            IProjectSettingsService projectSettingsService,
            IConnectorService connectorService,
            IFeatureFlagService featureFlagService,
            IProjectPermissionService projectPermissionService)
            : base(dbContextProvider, serviceUtilities)
        {
            // Settings and permission services are required because the create, update and delete
            // hooks always call them, so a missing one fails at construction.
            _projectSettingsService = projectSettingsService ?? throw new ArgumentNullException(nameof(projectSettingsService));
            _projectPermissionService = projectPermissionService ?? throw new ArgumentNullException(nameof(projectPermissionService));
            _connectorService = connectorService;
            _featureFlagService = featureFlagService;
        }

        protected override async Task OnBeforeCreate(ProjectEntity entity, ICommand command)
        {
            // Runs before the entity is saved, so a duplicate prefix stops creation before any
            // owner, settings or event work happens.
            if (await CheckPrefixExistAsync(entity.ProjectPrefix))
            {
                _logger.LogError("Duplicated project prefix " + entity.ProjectPrefix + " is not allowed");
                throw new CustomDuplicateUniqueConstraintException(string.Format(ErrorCodes.Validation_Project_Prefix_Duplicated_Not_Allowed, entity.ProjectPrefix),  new Dictionary<string, object> { { "parameter", "Name" }, { "value", entity.Name } });
            }
        }
        
        public async Task<ProjectDto> CreateAsync(CreateProject createProject)
        {
            var entity = await CreateEntityAsync(createProject);
            return MapToDto(entity);
        }

        /// <summary>
        /// Runs after the base class has created the entity. Order matters: owner assignment comes
        /// first, so a failed assignment can switch authorization off before settings are created
        /// and ProjectCreated is published.
        /// </summary>
        protected override async Task OnAfterCreate(ProjectEntity entity, ICommand command)
        {
            try
            {
                // Service-to-service calls never get an owner, since there is no interactive user
                // to own the project.
                if (!_operationContextAccessor.OperationContext.IsInvokedFromS2sFlow)
                {
                    await _projectPermissionService.SetProjectOwnerAsync(entity.Id);
                }
            }
            catch (Exception)
            {
                _logger.LogInformation($"Setting owner to a project during creation has failed. Authorization is disabled for this project, id: {entity.Id}");
                // Any failure to set the owner leaves the project without one. If authorization
                // was enabled, it is turned off and saved through the normal update flow so the
                // project stays reachable. If authorization was already off, nothing is changed.
                if (entity.IsAuthorizationEnabled)
                {
                    entity.IsAuthorizationEnabled = false;
                    var updateCommand = _mapper
                        .Map<UpdateProject>(entity)
                        .UseCommandContext(_operationContextAccessor);
                    await UpdateEntityAsync(updateCommand, entity.Id);
                }
            }
            // Every project gets a settings record keyed by the same id and carrying the same
            // prefix.
            await _projectSettingsService.CreateProjectSetting(new CreateProjectSettings
            {
                Id = entity.Id,
                ProjectPrefix = entity.ProjectPrefix
            });

            await PublishFromAsync<ProjectCreated>(command, e => e.Id = entity.Id);
        }

        /// <summary>
        /// Returns every project with no permission filtering, projected to DTOs inside the query.
        /// </summary>
        public async Task<IEnumerable<ProjectDto>> GetAll()
        {
            _logger.LogDebug("GetAll");

            return await _mapper
                .ProjectTo<ProjectDto>(GetQueryable())
                .ToListAsync(_operationContextAccessor.CancellationToken);
        }
        
        /// <summary>
        /// Filtering and sorting run in the query, but the permission filter runs in memory, so the
        /// whole matching set is loaded before paging. For example, with Top 10 and Skip 20, all
        /// visible projects are loaded and then items 21 to 30 are returned.
        /// </summary>
        public async Task<PagingModel<ProjectDto>> GetProjectsAsync(PagingSortingSearchRequestModel projectsQuery)
        {
            var projects = GetQueryable();
            
            // Search is a prefix match on either the name or the project prefix. A blank or
            // whitespace-only term applies no filter.
            if (!string.IsNullOrWhiteSpace(projectsQuery.Search))
                projects = projects
                    .Where(p => p.Name.StartsWith(projectsQuery.Search) ||
                                p.ProjectPrefix.StartsWith(projectsQuery.Search));
            
            if (!string.IsNullOrWhiteSpace(projectsQuery.OrderBy))
            {
                projects = projects.Sort(projectsQuery.OrderBy);
            }

            var projectList = await projects.ToListAsync(CancellationToken);

            // Only projects that have authorization enabled are checked against the user's
            // permitted ids. For example, given A (enabled, permitted), B (enabled, not permitted)
            // and C (disabled), only B is removed.
            if (!_operationContextAccessor.OperationContext.IsInvokedFromS2sFlow &&
                !_operationContextAccessor.OperationContext.UserContext.IsAdmin)
            {
                var projectIds = await _projectPermissionService.GetProjectsAccessibleByCurrentUserAsync();
                var projectIdsHS = projectIds.ToHashSet();
                projectList.RemoveAll(p => p.IsAuthorizationEnabled && !projectIdsHS.Contains(p.Id));
            }
            
            var projectDtoList = _mapper.Map<List<ProjectDto>>(projectList);
            
            // When the feature flag is on, IsSapConfigured is true for each project that owns at
            // least one connector returned by the type query. When the flag is off, the field
            // keeps whatever value the mapper gave it.
            if (_featureFlagService.IsEnabled(Feature.SAPConnector))
            {
                var sapConnectors = await _connectorService.GetAllByTypeAsync(ConnectorType.ServiceNow.ToString());
                var sapConfiguredOnProjectSet = sapConnectors.Select(x => x.ProjectId).ToHashSet();
                foreach (var projectDto in projectDtoList)
                {
                    projectDto.IsSapConfigured = sapConfiguredOnProjectSet.Contains(projectDto.Id);
                }
            }

            // Paging is applied to the in-memory DTO list after permission filtering, so the
            // totals count only visible projects.
            return PagingModel<ProjectDto>.PagingSkipTake(_mapper, projectDtoList, projectsQuery.Top, projectsQuery.Skip);
        }

        [Obsolete("Deprecated. Should use the new paging function.")]
        public async Task<PagingModel<ProjectLegacyDto>> GetPagedAndSortedWithSearch(PagingAndSortingRequestModel requestModel, string searchToken)
        {
            _logger.LogDebug($"GetPagedWithSearch {requestModel.Page}, {requestModel.PageSize}, {requestModel.SortQuery}, {searchToken}");

            PagingModel<ProjectLegacyDto> pagingModel = null;
            // If Page or PageSize is zero or negative, the method returns null instead of an empty
            // page.
            if (requestModel.Page > 0 && requestModel.PageSize > 0)
            {
                var result = GetQueryable();

                if (!string.IsNullOrWhiteSpace(searchToken))
                    result = result
                        .Where(p => p.Name.StartsWith(searchToken) ||
                                    p.ProjectPrefix.StartsWith(searchToken));

                // An ArgumentException from legacy sorting is logged and then rethrown unchanged
                // to the caller.
                try
                {
                    if (!string.IsNullOrEmpty(requestModel.SortQuery))
                    {
                        result = Common.Sorting.SortingModel.SortLegacy(result, requestModel.SortQuery, null);
                    }
                }
                catch (ArgumentException aex)
                {
                    _logger.LogError(aex, aex.Message);
                    throw;
                }
                pagingModel = await PagingModel<ProjectLegacyDto>.Paging(_mapper, result, requestModel.PageSize, requestModel.Page, CancellationToken);
            }
            return pagingModel;
        }

        public async Task<ProjectDto> GetByIdAsync(Guid projectId)
        {
            _logger.LogDebug($"GetById {projectId}");
            return await GetEntityAsDtoByIdAsync(projectId);
        }

        /// <summary>
        /// The flag is passed to the base lookup, which decides whether a missing project throws or
        /// yields no DTO.
        /// </summary>
        public async Task<ProjectDto> GetByIdAsync(Guid projectId, bool throwNotFound)
        {
            return await GetEntityAsDtoByIdAsync(projectId, throwNotFound);
        }

        /// <summary>
        /// Uses the throwing prefix lookup, so an unknown prefix raises a not-found error before
        /// any mapping happens.
        /// </summary>
        public async Task<ProjectDto> GetByProjectPrefixAsync(string projectPrefix)
        {
            _logger.LogDebug("GetByProjectPrefix " + projectPrefix);
            var mapper = _mapper;
            var entity = await GetProjectEntityByPrefix(projectPrefix);
            var dto = mapper.Map<ProjectDto>(entity);

            if (_featureFlagService.IsEnabled(Feature.SAPConnector))
            {
                // Here the connector check reads the project's own connectors and compares each
                // TypeAsString with the enum name, instead of querying by type across all
                // projects.
                var connectors = await _connectorService.GetAllByProjectIdAsync(dto.Id);
                dto.IsSapConfigured = connectors.Any(x => x.TypeAsString == ConnectorType.ServiceNow.ToString());
            }
            return dto;
        }

        /// <summary>
        /// Runs before the command is mapped onto the entity. Name and Description are first filled
        /// from the stored entity, so leaving them out keeps the current values. Note the
        /// difference: an empty Name counts as missing, but an empty Description replaces the
        /// stored one.
        /// </summary>
        protected override async Task OnBeforeUpdateAndMap(ProjectEntity entity, ICommand command)
        {
            UpdateProject updateCommand = (command as UpdateProject);
            if (updateCommand.Name.IsNullOrWhiteSpace())
            {
                updateCommand.Name = entity.Name;
            }

            if (updateCommand.Description == null)
            {
                updateCommand.Description = entity.Description;
            }
            
            // Service-to-service calls skip every authorization rule, so they may switch
            // IsAuthorizationEnabled either way.
            if (_operationContextAccessor.OperationContext.IsInvokedFromS2sFlow)
            {
                return;
            }
            if (entity.IsAuthorizationEnabled == updateCommand.IsAuthorizationEnabled)
            {
                return;
            }
            // Once authorization is on, user calls can never turn it off. Only the change from off
            // to on goes past this point.
            if (entity.IsAuthorizationEnabled)
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.InvalidOperation, ErrorCodes.InvalidOperation_Disable_Project_Authorization);
            }
            // Only the project's creator or an admin may enable authorization.
            var canEnableRbac = (entity.CreatedBy == _operationContextAccessor.OperationContext.UserContext.UserId)
                                || _operationContextAccessor.OperationContext.UserContext.IsAdmin;
            if (!canEnableRbac)
            {
                throw new CustomUnauthorizedException(ApplicationErrorCode.Forbidden, ErrorCodes.UnauthorizedOperation_Enable_Project_Authorization);
            }
            // Ownership always goes to the creator, even when an admin enables authorization. This
            // happens before the update is saved, so a failure here aborts the update.
            await _projectPermissionService.SetProjectOwnerAsync(entity.Id, entity.CreatedBy);
        }
        
        public async Task<ProjectDto> UpdateAsync(UpdateProject updateProject)
        {
            var entity = await UpdateEntityAsync(updateProject, updateProject.Id);
            return MapToDto(entity);
        }
        /// <summary>
        /// Publishes ProjectUpdated from the command once the base update has completed.
        /// </summary>
        protected override async Task OnAfterUpdate(ProjectEntity entity, ICommand command)
        {
            await PublishFromAsync<ProjectUpdated>(command);
        }

        /// <summary>
        /// Lookup uses exact equality on ProjectPrefix and returns the first match. With
        /// throwNotFound false it returns null for a missing prefix.
        /// </summary>
        private async Task<ProjectEntity> GetProjectEntityByPrefix(string projectPrefix, bool throwNotFound = true)
        {
            var project = await GetQueryable().FirstOrDefaultAsync(p => p.ProjectPrefix == projectPrefix, CancellationToken);
            if (throwNotFound && project == null)
            {
                throw new CustomNotFoundException(ErrorCodes.NotFound_Project, new KeyValuePair<string, object>("objKey", projectPrefix));
            }

            return project;
        }

        /// <summary>
        /// Used by OnBeforeCreate to enforce prefix uniqueness. It is also public, so callers can
        /// check a prefix before they try to create a project.
        /// </summary>
        public Task<bool> CheckPrefixExistAsync(string prefix) =>
            GetQueryable().AnyAsync(project => project.ProjectPrefix == prefix, CancellationToken);

        /// <summary>
        /// Runs before the project is deleted. Settings are deleted with the command's correlation
        /// id.
        /// </summary>
        protected override async Task OnBeforeDelete(ProjectEntity entity, ICommand command)
        {
            await _projectSettingsService.DeleteProjectSettings(entity.Id, command.CorrelationId);

            // Each of the project's connectors is loaded and marked deleted in memory rather than
            // removed, so the change is persisted with the same save as the project.
            await GetQueryable<ConnectorEntity>().Where(c => c.ProjectId == entity.Id).ForEachAsync(c => c.SetAsDeleted(_operationContextAccessor));
        }

        public async Task DeleteAsync(DeleteProject deleteProject)
        {
            await DeleteEntityAsync(deleteProject, deleteProject.Id, false);
        }

        /// <summary>
        /// ProjectDeleted is published before the permission cleanup. A service-to-service call
        /// leaves permissions in place, matching the fact that creation from such a call never
        /// assigned an owner.
        /// </summary>
        protected override async Task OnAfterDelete(ProjectEntity entity, ICommand command)
        {
           await PublishFromAsync<ProjectDeleted>(command);
           if (!_operationContextAccessor.OperationContext.IsInvokedFromS2sFlow)
           { 
               await _projectPermissionService.DeleteByProjectIdAsync(entity.Id);
           }
        }
        
        /// <summary>
        /// Uses the same visibility rule as GetProjectsAsync, but loads only ids and authorization
        /// flags, so the result lists exactly the ids of the projects that GetProjectsAsync would
        /// show to this caller.
        /// </summary>
        public async Task<IEnumerable<Guid>> GetProjectIdsAccessibleByCurrentUserAsync()
        {
            var projectIds = await GetQueryable()
                .Select(c => new { c.Id, c.IsAuthorizationEnabled })
                .ToListAsync(CancellationToken);
            
            if (!_operationContextAccessor.OperationContext.IsInvokedFromS2sFlow &&
                !_operationContextAccessor.OperationContext.UserContext.IsAdmin)
            {
                var accessibleProjectIds = await _projectPermissionService.GetProjectsAccessibleByCurrentUserAsync();
                var projectIdsHS = accessibleProjectIds.ToHashSet();
                projectIds.RemoveAll(p => p.IsAuthorizationEnabled && !projectIdsHS.Contains(p.Id));
            }

            return projectIds.Select(i => i.Id);
        }
    }
}
