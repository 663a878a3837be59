/*
 * Manages requirement records for a project: creating them with a project-issued key and default
 * custom fields, looking them up by id or key, updating or unlinking them, and listing or
 * exporting them in pages. Create and update go through the base entity service, which calls the
 * OnBeforeCreate, OnAfterCreate and OnBeforeUpdate overrides here, so these hooks are where
 * requirement-specific steps run. Read paths build an EF Core query, optionally sort it, and hand
 * it to PagingModel to apply Skip and Top and map rows to DTOs with the shared mapper. The export
 * path reuses the paged read in a loop until a short page signals the end.
 */
using System;
using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Helper;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using Microsoft.Extensions.Options;
using System.Linq.Expressions;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.UserManagement.Services;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    [UnitOfWork(true)]
    public partial class RequirementService : BaseEntityWithIdService<TestManagementDbContext, RequirementEntity, RequirementDto>, IRequirementService, ICloneService<CloneRequirement>
    {
        private readonly IProjectSettingsService _projectSettingsService;
        private readonly IObjectLabelService _objectLabelService;
        private readonly ICustomFieldValueService _customFieldValueService;
        private readonly ITestCaseService _testCaseService;
        private readonly Abstractions.ServiceInterfaces.ITestCaseLogService _testCaseLogService;
        private readonly ApplicationConfiguration _applicationConfiguration;
        /// <summary>
        /// Unlike most of the other dependencies, this one is stored without a null check.
        /// </summary>
        private readonly IBackgroundTaskService<CoreBackgroundTask> _backgroudTaskService;
        private readonly IUserService _userService;
        private readonly SearchConfiguration _searchConfiguration;

        public RequirementService(IDbContextProvider<TestManagementDbContext> dbContextProvider,
            IServiceUtilities<RequirementService> serviceUtilities,
            IProjectSettingsService projectSettingsService,
            IObjectLabelService objectLabelService,
            ICustomFieldValueService customFieldValueService,
            ITestCaseService testCaseService,
            IUserService userService,
            Abstractions.ServiceInterfaces.ITestCaseLogService testCaseLogService,
            IBackgroundTaskService<CoreBackgroundTask> taskService,
            IOptions<ApplicationConfiguration> applicationCofiguration,
            IOptions<SearchConfiguration> searchConfiguration)
            : base(dbContextProvider, serviceUtilities)
        {
            _projectSettingsService = projectSettingsService ?? throw new ArgumentNullException(nameof(projectSettingsService));
            _objectLabelService = objectLabelService ?? throw new ArgumentNullException(nameof(objectLabelService));
            _customFieldValueService = customFieldValueService ?? throw new ArgumentNullException(nameof(customFieldValueService));
            _testCaseService = testCaseService ?? throw new ArgumentNullException(nameof(testCaseService));
            _userService = userService ?? throw new ArgumentNullException(nameof(userService));
            _testCaseLogService = testCaseLogService ?? throw new ArgumentNullException(nameof(testCaseLogService));
            // Both options values are read once here, so the service keeps the configuration
            // snapshot taken when it was constructed.
            if (applicationCofiguration == null) throw new ArgumentNullException(nameof(applicationCofiguration));
            _applicationConfiguration = applicationCofiguration.Value;
            _backgroudTaskService = taskService;
            _searchConfiguration = searchConfiguration.Value;
        }

        /// <summary>
        /// Allocates the next object key for the project before the entity is saved. The cast
        /// assumes the create command is a CreateRequirement; any other command type would throw an
        /// InvalidCastException here.
        /// </summary>
        protected override async Task OnBeforeCreate(RequirementEntity entity, Common.Messaging.ICommand command)
        {
            var createCommand = (CreateRequirement)command;
            var objKey = await _projectSettingsService.NewObjKey(createCommand.ProjectId);
            entity.ObjKey = objKey;
        }

        /// <summary>
        /// CreateEntityAsync drives the hooks overridden in this class, so by the time it returns
        /// the entity has its ObjKey and has been saved.
        /// </summary>
        public async Task<RequirementDto> CreateAsync(CreateRequirement createRequirement)
        {
            var entity = await CreateEntityAsync(createRequirement);

            return MapToDto(entity);
        }

        /// <summary>
        /// Runs after creation because the custom field values are keyed by the new entity's Id.
        /// The command's CorrelationId is passed on so the custom field creation can be linked to
        /// the same request.
        /// </summary>
        protected override async Task OnAfterCreate(RequirementEntity entity, Common.Messaging.ICommand command)
        {
            await _customFieldValueService.CreateCustomFieldsAsync(new CreateCustomFields(
                entity.ProjectId,
                entity.Id,
                ObjectType.Requirement,
                command.CorrelationId));

            // The RequirementCreated event carries both the database Id and the human-readable
            // ObjKey, which was allocated in OnBeforeCreate.
            await PublishFromAsync<RequirementCreated>(command, e =>
            {
                e.ObjKey = entity.ObjKey;
                e.Id = entity.Id;
            });
        }

        /// <summary>
        /// Filtering lives in FetchRequirementsAndApplyFilters; this method only pages the
        /// resulting query and maps rows to RequirementDto.
        /// </summary>
        public async Task<PagingModel<RequirementDto>> GetAsync(RequirementsRequestModel requirementsRequestModel)
        {
            var requirements = FetchRequirementsAndApplyFilters(requirementsRequestModel);
            return await PagingModel<RequirementDto>.PagingSkipTakeAsync(_mapper, requirements,
                requirementsRequestModel.Top, requirementsRequestModel.Skip, CancellationToken);
        }

        public async Task<PagingModel<RequirementTestCaseAssignmentDto>> GetAllRequirementTestCaseAssignmentsAsync(RequirementTestCaseAssignmentsRequestModel request)
        {
            // Joining on requirement Id keeps only assignments whose requirement belongs to the
            // requested project. Ids are unique, so each matching assignment appears once.
            var requirementTestCaseAssignments = GetQueryable<RequirementEntity>()
                .Where(requirement => requirement.ProjectId == request.ProjectId)
                .Join(GetQueryable<RequirementTestCaseAssignmentEntity>(),
                    requirement => requirement.Id,
                    assignment => assignment.RequirementId,
                    (requirement, assignment) => assignment);

            // With a blank OrderBy no sort is applied, and rows come back in whatever order the
            // database returns.
            if (!request.OrderBy.IsNullOrWhiteSpace())
            {
                requirementTestCaseAssignments = SortingModel.Sort(requirementTestCaseAssignments, request.OrderBy);
            }
            return await PagingModel<RequirementTestCaseAssignmentDto>.PagingSkipTakeAsync(
                _mapper, requirementTestCaseAssignments, request.Top, request.Skip,
                CancellationToken);
        }

        public async Task<CustomFileDto> GetExportableFileAsync(RequirementsFilterRequestModel requirementsFilterRequestModel, string frontEndUrl, string projectKey)
        {
            // Example: with a page size of 500 and 1,200 matching requirements, the loop fetches
            // Skip 0, 500 and 1000. The third page returns 200 rows, fewer than 500, so the loop
            // stops. With exactly 1,000 rows, a fourth fetch returns 0 rows and ends the loop.
            var PER_PAGE_LENGTH = _applicationConfiguration.MaxDownloadExcelObjectPerPage;
            var requirementsDataTable = new DataTable(ObjectType.Requirement.ToString());

            // The column order here must match the argument order of Rows.Add below, because rows
            // are added by position, not by name.
            requirementsDataTable.Columns.AddRange(new[]{
                    new DataColumn(nameof(RequirementExportDto.ObjKey)),
                    new DataColumn(nameof(RequirementExportDto.Name)),
                    new DataColumn(nameof(RequirementExportDto.Description)),
                    new DataColumn("Labels"),
                    new DataColumn("CreatedBy"),
                    new DataColumn(nameof(RequirementExportDto.Created)),
                    new DataColumn("UpdatedBy"),
                    new DataColumn(nameof(RequirementExportDto.Updated)),
                    new DataColumn("CustomFieldValue")});

            var currentPage = 0;
            while (true)
            {
                currentPage++;
                // This overwrites Skip and Top on the caller's request object, so any paging
                // values the caller set are replaced.
                requirementsFilterRequestModel.Skip = (currentPage - 1) * PER_PAGE_LENGTH;
                requirementsFilterRequestModel.Top = PER_PAGE_LENGTH;
              
                var requirementsList = await GetExportableAsync(requirementsFilterRequestModel);

                foreach (var item in requirementsList)
                {
                    // Labels are joined with commas and custom field values with a space and
                    // newline, so each custom field value sits on its own line within a single
                    // cell.
                    requirementsDataTable.Rows.Add(
                        item.ObjKey,
                        item.Name,
                        item.Description,
                        string.Join(",", item.ObjectLabels),
                        item.CreatedByUsername,
                        item.Created,
                        item.UpdatedByUsername,
                        item.Updated,
                        string.Join(" \n", item.CustomeFieldValues));
                }

                if (requirementsList.Count < PER_PAGE_LENGTH)
                {
                    break;
                }
            }
            return DataExportHelper.CreateNativeExcelWorkBook(ObjectType.Requirement, frontEndUrl, projectKey, requirementsDataTable);
        }

        public async Task<PagingModel<RequirementByTestExecutionDto>> GetByTestExecutionIdAsync(Guid testExecutionId, PagingSortingSearchRequestModel pagingSortingSearchRequestModel)
        {
            // Adapts a generic paging, sorting and search request into the execution-specific
            // model, with no label or updater filter applied.
            var request = new RequirementsByTestExecutionRequestModel
            {
                Labels = Enumerable.Empty<string>(),
                OrderBy = pagingSortingSearchRequestModel.OrderBy,
                Search = pagingSortingSearchRequestModel.Search,
                Skip = pagingSortingSearchRequestModel.Skip,
                TestExecutionId = testExecutionId,
                Top = pagingSortingSearchRequestModel.Top,
                UpdatedBy = null
            };
            return await GetByTestExecutionAsync(request);
        }

        public async Task<PagingModel<RequirementByTestExecutionDto>> GetByTestExecutionAsync(RequirementsByTestExecutionRequestModel request)
        {
            var requirements = FetchRequirementsByTestExecutionAndApplyFilters(request);
            // Sorting is applied only when OrderBy is non-blank, before paging, so Skip and Top
            // act on the sorted sequence.
            if (!request.OrderBy.IsNullOrWhiteSpace())
            {
                requirements = SortingModel.Sort(requirements, request.OrderBy);
            }
            var requirementsModel = await PagingModel<RequirementByTestExecutionDto>.PagingSkipTakeAsync(
                _mapper, requirements, request.Top, request.Skip,
                CancellationToken);

            return requirementsModel;
        }

        /// <summary>
        /// The requirements covered by the execution: those assigned to a test case that has a log in
        /// it, narrowed by the labels (any of them), search (key or name prefix) and updater given.
        /// </summary>
        private IQueryable<RequirementEntity> FetchRequirementsByTestExecutionAndApplyFilters(RequirementsByTestExecutionRequestModel request)
        {
            // This query is only composed here, not executed. EF Core turns the Contains call
            // below into a subquery, so everything runs as one database query.
            var executedTestCaseIds = GetQueryable<TestCaseLogEntity>()
                .Where(testCaseLog => testCaseLog.TestExecutionId == request.TestExecutionId)
                .Select(testCaseLog => testCaseLog.TestCaseId);
            var requirements = GetQueryable()
                .Where(req => req.RequirementTestCaseAssignments.Any(assignment => executedTestCaseIds.Contains(assignment.TestCaseId)));

            // Blank labels are dropped. If Labels is null or holds only blanks, the pattern below
            // fails and no label filter is added.
            var labels = request.Labels?.Where(label => !string.IsNullOrWhiteSpace(label)).ToArray();
            if (labels is { Length: > 0 })
            {
                requirements = requirements.Where(req => req.ObjectLabels.Any(label => labels.Contains(label.Name)));
            }

            if (!string.IsNullOrWhiteSpace(request.Search))
            {
                // The trimmed search text is matched as a prefix of either the key or the name,
                // not as a substring.
                var search = request.Search.Trim();
                requirements = requirements.Where(req => req.ObjKey.StartsWith(search) || req.Name.StartsWith(search));
            }

            if (request.UpdatedBy.HasValue)
            {
                // Filtering by updater happens only when a user id is supplied; null means any
                // updater.
                requirements = requirements.Where(req => req.UpdatedBy == request.UpdatedBy.Value);
            }

            return requirements;
        }

        /// <summary>
        /// A key may be used in several projects: the most recently created requirement wins; none
        /// is not found.
        /// </summary>
        private async Task<RequirementEntity> FindEntityByObjKey(string objkey)
        {
            var requirement = await GetQueryable()
                .Where(req => req.ObjKey == objkey)
                .OrderByDescending(req => req.Created)
                .FirstOrDefaultAsync(CancellationToken);
            // The exception carries the searched key so the not-found error can report it.
            return requirement ?? throw new CustomNotFoundException(ErrorCodes.NotFound_Requirement, new KeyValuePair<string, object>("objKey", objkey));
        }

        public async Task<IEnumerable<RequirementDto>> GetAllAsync()
        {
            var mapper = _mapper;
            // Loads every requirement the base query returns, across all projects and without
            // paging, before mapping.
            var requirentities = await GetQueryable().ToListAsync(CancellationToken);
            return mapper.Map<IEnumerable<RequirementDto>>(requirentities);
        }

        public Task<bool> CheckIfExistsAsync(Guid requirementId)
        {
            return CheckEntityExistsAsync(requirementId);
        }

        public Task<RequirementDto> GetByIdAsync(Guid requirementId)
        {
            return GetEntityAsDtoByIdAsync(requirementId);
        }

        public Task<RequirementEntity> GetEntityByIdAsync(Guid requirementId)
        {
            return FindEntityByIdAsync(requirementId);
        }


        public async Task<RequirementDto> GetByObjKeyAsync(string objkey)
        {
            var requirement = await FindEntityByObjKey(objkey);
            return Map<RequirementDto>(requirement);
        }

        public async Task<RequirementDto> GetByObjKeyAndProjectIdAsync(string objKey, Guid projectId)
        {
            // An empty project id falls back to the key-only lookup, where the newest requirement
            // with that key wins across all projects.
            if (projectId == Guid.Empty)
                return await GetByObjKeyAsync(objKey);
            
            // With a project id, the key and project must both match.
            var requirement = await GetQueryable().FirstOrDefaultAsync(
               f => f.ObjKey == objKey && f.ProjectId == projectId, CancellationToken);

            if (requirement == null)
            {
                // The not-found error reports both the key and the project id that were searched.
                throw new CustomNotFoundException(ErrorCodes.NotFound_Requirement,
                    new Dictionary<string, object> { { nameof(objKey), objKey }, { nameof(projectId), projectId } });
            }

            return Map<RequirementDto>(requirement);
        }

        protected override Task OnBeforeUpdate(RequirementEntity entity, Common.Messaging.ICommand command)
        {
            // Only two command types get special handling; any other command, such as
            // TrackModification, reaches the base hook unchanged.
            switch(command)
            {
                case UpdateRequirement updateCommand:
                    // Unless the command explicitly allows external entities, ValidateLocalEntity
                    // is run against the entity before the update goes ahead.
                    if (!updateCommand.AllowExternalEntity)
                        ValidateLocalEntity(entity);
                    break;

                case UnlinkRequirement unlinkCommand:
                    // Unlinking clears the connector link: an empty connector id and a null
                    // foreign reference, set before the base hook runs.
                    entity.ConnectorRequirementId = Guid.Empty;
                    entity.ForeignReference = null;
                    break;
            }

            return base.OnBeforeUpdate(entity, command);
        }

        public async Task<RequirementDto> UpdateAsync(UpdateRequirement updateRequirement)
        {
            var entity = await UpdateEntityAsync(updateRequirement, updateRequirement.Id);

            return MapToDto(entity);
        }

        public Task TrackModificationAsync(TrackModification trackModification)
        {
            // Uses the same base update path, keyed by the command's ObjectId. The OnBeforeUpdate
            // switch matches neither of its cases, so no requirement-specific changes are made.
            return base.UpdateEntityAsync(trackModification, trackModification.ObjectId, false);
        }

        public async Task UnlinkAsync(UnlinkRequirement unlinkRequirement)
        {
            // The update pipeline applies the unlink changes through OnBeforeUpdate. This method
            // returns nothing to the caller.
            var entity = await UpdateEntityAsync(unlinkRequirement, unlinkRequirement.Id);

            _ = MapToDto(entity);
        }
    }
}
