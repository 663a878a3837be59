/*
 * Manages test sets inside a project: creating, updating and deleting them, deleting many at once,
 * assigning and unassigning test cases, paged and filtered listing, queuing clones as background
 * tasks, and creating pending executions. Creation, update and deletion go through the base
 * class's entity methods, and the OnBefore and OnAfter hooks here run around them to draw the key,
 * add custom fields, delete related data and publish the matching events. Assignment changes take
 * one of two paths. When external entities are not allowed, they go to
 * AssignTestCasesToTestSetAsync. When they are allowed, they run inside a transaction through
 * InternalUpdateAssignmentsAsync, which adds or removes assignment rows and then sends a
 * TrackModification command and the assignment events over the service bus.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.BackgroundTasks;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public partial class TestSetService : BaseEntityWithIdService<TestManagementDbContext, TestSetEntity, TestSetDto>, ITestSetService, ICloneService<CloneTestSet>
    {
        private const string AllowExternalEntityProperty = "allowExternalEntity";

        private readonly IProjectSettingsService _projectSettingsService;
        private readonly IObjectLabelService _objectLabelService;
        private readonly ICustomFieldValueService _customFieldValueService;
        private readonly ITestExecutionFacade _testExecutionFacade;
        private readonly IBackgroundTaskService<CoreBackgroundTask> _backgroudTaskService;
        private readonly ITmhTelemetry _telemetry;
        private readonly ApplicationConfiguration _applicationConfiguration;

        public TestSetService(IDbContextProvider<TestManagementDbContext> dbContextProvider,
            IServiceUtilities<TestSetService> serviceUtilities,
            IProjectSettingsService projectSettingsService,
            IObjectLabelService objectLabelService,
            ICustomFieldValueService customFieldValueService,
            ITestExecutionFacade testExecutionFacade,
            IBackgroundTaskService<CoreBackgroundTask> taskService,
            ITmhTelemetry telemetry,
            IOptions<ApplicationConfiguration> applicationConfiguration)
            : base(dbContextProvider, serviceUtilities)
        {
            _projectSettingsService = projectSettingsService ?? throw new ArgumentNullException(nameof(projectSettingsService));
            _objectLabelService = objectLabelService ?? throw new ArgumentNullException(nameof(objectLabelService));
            _customFieldValueService = customFieldValueService ?? throw new ArgumentNullException(nameof(customFieldValueService));
            // Every later execution created through CreatePendingExecutionAsync goes through this
            // facade.
            _testExecutionFacade = testExecutionFacade ?? throw new ArgumentNullException(nameof(testExecutionFacade));
            // Unlike the other dependencies, the task service and telemetry are stored without a
            // null check; SendTestExecutionTelemetryEvent returns early when telemetry is null.
            _backgroudTaskService = taskService;
            _telemetry = telemetry;
            // The options value is read once here, and BulkDeleteAsync takes
            // MaxObjectCountPerRequest from it.
            _applicationConfiguration = applicationConfiguration?.Value ?? throw new ArgumentNullException(nameof(applicationConfiguration));
        }

        public async Task<IEnumerable<TestSetDto>> GetAllAsync()
        {
            // No project filter is applied here, so the result is every test set GetQueryable
            // exposes; mapping happens after the rows are loaded.
            var entities = await GetQueryable().ToListAsync(CancellationToken);
            return _mapper.Map<IEnumerable<TestSetDto>>(entities);
        }

        public async Task<TestSetDto> CreateAsync(CreateTestSet createTestSet)
        {
            // CreateEntityAsync surrounds the insert with OnBeforeCreate and OnAfterCreate below.
            var entity = await CreateEntityAsync(createTestSet);
            return MapToDto(entity);
        }

        /// <summary>
        /// The key is drawn from the project settings before the insert, as for requirements.
        /// </summary>
        protected override async Task OnBeforeCreate(TestSetEntity entity, ICommand command)
        {
            // The key comes from the set's own project, so ProjectId must already be set on the
            // entity when this runs.
            entity.ObjKey = await _projectSettingsService.NewObjKey(entity.ProjectId);
        }

        /// <summary>
        /// Custom field values need the new id, so they follow the insert; the event goes last.
        /// </summary>
        protected override async Task OnAfterCreate(TestSetEntity entity, ICommand command)
        {
            await _customFieldValueService.CreateCustomFieldsAsync(new CreateCustomFields(
                entity.ProjectId,
                entity.Id,
                ObjectType.TestSet,
                command.CorrelationId));

            // The command's correlation id is copied onto the event so listeners can tie it to the
            // request that caused it.
            await PublishFromAsync<TestSetCreated>(entity, e => e.CorrelationId = command.CorrelationId);
        }

        protected override Task OnAfterUpdate(TestSetEntity entity, ICommand command)
            => PublishFromAsync<TestSetUpdated>(entity, e => e.CorrelationId = command.CorrelationId);

        public Task DeleteAsync(DeleteTestSet deleteTestSet)
            => DeleteEntityAsync(deleteTestSet, deleteTestSet.Id);

        /// <summary>
        /// Related data is removed before the test set row itself, and the deleted event only
        /// follows in OnAfterDelete.
        /// </summary>
        protected override Task OnBeforeDelete(TestSetEntity entity, ICommand command)
            => DeleteRelatedDataAsync(entity, command);

        protected override Task OnAfterDelete(TestSetEntity entity, ICommand command)
            => PublishFromAsync<TestSetDeleted>(entity, e => e.CorrelationId = command.CorrelationId);

        /// <summary>
        /// Deletes each id on its own; a failure is counted and does not stop the others.
        /// </summary>
        public async Task<BulkDeleteResponseDto> BulkDeleteAsync(BulkDeleteRequestDto bulkReqPayload)
        {
            // The limit is checked before any deletion starts, so an oversized request deletes
            // nothing; with a limit of 100, a request with 101 ids throws at once.
            if (bulkReqPayload.Ids.Length > _applicationConfiguration.MaxObjectCountPerRequest)
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.ValidationError, string.Format(ErrorCodes.Validation_BulkOperation_Max_TestSet_Count, _applicationConfiguration.MaxObjectCountPerRequest));
            }

            var exceptions = new List<Exception>();
            foreach (var id in bulkReqPayload.Ids)
            {
                try
                {
                    // Each id gets its own command carrying the current operation context, and its
                    // exception is caught here so the loop goes on with the next id.
                    await DeleteAsync(new DeleteTestSet { Id = id }.UseCommandContext(_operationContextAccessor));
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            if (exceptions.Count > 0)
            {
                // All failures are reported together in one error entry that joins their messages.
                _logger.LogError($"{nameof(DeleteTestSet)}, Number of exceptions = {exceptions.Count}, exceptions:  {string.Join(", ", exceptions.Select(e => e.Message))}");
            }

            // Counts are per entry of Ids, so a repeated id is counted each time; for example, 10
            // ids with 2 failures give Passed 8 and Failed 2.
            return new BulkDeleteResponseDto
            {
                Failed = exceptions.Count,
                Passed = bulkReqPayload.Ids.Length - exceptions.Count
            };
        }

        /// <summary>
        /// A test set linked to an external one takes assignments only when external entities are
        /// allowed (as the connector synchronisation does); others go the checked way.
        /// </summary>
        public async Task AssignTestCaseAsync(AssignTestCasesToTestSet assignTestCasesToTestSet)
        {
            if (!assignTestCasesToTestSet.AllowExternalEntity)
            {
                // The checked path gets the ids to assign and null for the ids to unassign.
                await AssignTestCasesToTestSetAsync(assignTestCasesToTestSet.TestCaseIds, assignTestCasesToTestSet.TestSetId, null, null);
                return;
            }

            // Reading the existing assignments and writing the changes share one transaction; if
            // anything throws before CompleteAsync, the unit of work is disposed without being
            // completed.
            using var uow = CreateTransactionUow();
            // The ids already assigned are passed on so only new ones are added; for example, with
            // A and B assigned, a request for B and C adds only C.
            var alreadyAssignedTestCaseIds = await GetQueryable<TestSetTestCaseAssignmentEntity>()
                .Where(assignment => assignment.TestSetId == assignTestCasesToTestSet.TestSetId)
                .Select(assignment => assignment.TestCaseId)
                .ToArrayAsync(CancellationToken);
            // A null id list is treated as empty, no assignments are removed, and true lets a set
            // linked to an external one be changed.
            await InternalUpdateAssignmentsAsync(assignTestCasesToTestSet.TestSetId, assignTestCasesToTestSet.TestCaseIds ?? Array.Empty<Guid>(),
                Array.Empty<Guid>(), alreadyAssignedTestCaseIds, Array.Empty<TestSetTestCaseAssignmentEntity>(), true);
            await uow.CompleteAsync(CancellationToken);
        }

        public async Task UnAssignTestCaseAsync(UnAssignTestCasesFromTestSet unAssignTestCasesFromTestSet)
        {
            if (!unAssignTestCasesFromTestSet.AllowExternalEntity)
            {
                // The same checked method handles unassignment, given null for the ids to assign
                // and the ids to remove in third place.
                await AssignTestCasesToTestSetAsync(null, unAssignTestCasesFromTestSet.TestSetId, unAssignTestCasesFromTestSet.TestCaseIds, null);
                return;
            }

            using var uow = CreateTransactionUow();
            // A null list becomes empty, so the query below matches nothing and nothing is
            // removed.
            var testCaseIds = unAssignTestCasesFromTestSet.TestCaseIds ?? Array.Empty<Guid>();
            // Only rows that really exist are loaded, so ids that are not assigned are ignored;
            // for example, with A and B assigned, a request to remove B and X removes only B.
            var assignmentsToUnassign = await GetQueryable<TestSetTestCaseAssignmentEntity>()
                .Where(assignment => assignment.TestSetId == unAssignTestCasesFromTestSet.TestSetId && testCaseIds.Contains(assignment.TestCaseId))
                .ToArrayAsync(CancellationToken);
            // The test case ids of the rows found are passed as well, because
            // InternalUpdateAssignmentsAsync decides whether to publish the unassigned event from
            // that array.
            await InternalUpdateAssignmentsAsync(unAssignTestCasesFromTestSet.TestSetId, Array.Empty<Guid>(),
                assignmentsToUnassign.Select(assignment => assignment.TestCaseId).ToArray(), Array.Empty<Guid>(), assignmentsToUnassign, true);
            await uow.CompleteAsync(CancellationToken);
        }

        /// <summary>
        /// Records a modification of the test set (its update time and user) through the update path.
        /// </summary>
        public Task TrackModificationAsync(TrackModification trackModification)
            => UpdateEntityAsync(trackModification, trackModification.ObjectId);

        /// <summary>
        /// A pending execution of the test set: created through the execution facade, in the set's
        /// project, and started later.
        /// </summary>
        public async Task<TestExecutionDto> CreatePendingExecutionAsync(CreateTestExecution command)
        {
            // The project is overwritten with the test set's only when a test set id is given;
            // otherwise the project the caller put on the command is kept.
            if (command.TestSetId is Guid testSetId)
            {
                var testSet = await GetTestSetInfo(testSetId);
                command.ProjectId = testSet.ProjectId;
            }

            return await _testExecutionFacade.CreateTestExecutionAsync(command);
        }

        public async Task<bool> IsCoverageEnabledForTestSetAsync(Guid id)
        {
            var testSet = await FindEntityByIdAsync(id);
            // EnableCoverage can be null, and null counts as false here.
            return testSet.EnableCoverage == true;
        }

        /// <summary>
        /// Queues the clone for the background handler, as for requirements: retried up to three
        /// times, within the clone timeout.
        /// </summary>
        public async Task CloneAsync(CloneCommand<CloneTestSet> command)
        {
            // The clone's include options are mapped into the argument type the background handler
            // reads.
            var includes = _mapper.Map<CloneTestSetBackgroundTaskArgs>(command.Includes);
            var args = new CloneBackgroundTaskArgs<CloneTestSetBackgroundTaskArgs>
            {
                Name = command.Name,
                SourceId = command.SourceId,
                CorrelationId = command.CorrelationId,
                Includes = includes,
                ProjectId = command.ProjectId,
                TenantId = command.TenantId
            };

            // The task is scheduled for the current UTC time, so it is due at once; tenant and
            // correlation id are carried in both the arguments and the options.
            await _backgroudTaskService.EnqueueAsync<CloneTestSetBackgroundTaskHandler>(args,
                new BackgroundTaskOptions
                {
                    ScheduledTime = DateTime.UtcNow,
                    CorrelationId = command.CorrelationId,
                    TenantId = command.TenantId,
                    MaxRetries = 3,
                    Timeout = TmhConstants.CloneBackgroundTaskTimeout
                });
        }

        /// <summary>
        /// The test set with its assignments, tracked; a set linked to an external one is refused
        /// unless external entities are allowed.
        /// </summary>
        private async Task<TestSetEntity> GetTestSetEntityByIdAsync(Guid testSetId, bool allowExternalEntity)
        {
            // The assignments are loaded with the set so callers can read them from the same
            // tracked entity.
            var testSet = await GetQueryable()
                .Include(t => t.TestSetTestCaseAssignments)
                .FirstOrDefaultAsync(t => t.Id == testSetId, CancellationToken);
            if (testSet == null)
            {
                // A missing test set is reported as not found, with its id attached.
                throw new CustomNotFoundException(ErrorCodes.NotFound_TestSet, new KeyValuePair<string, object>("id", testSetId));
            }

            // A set counts as external when ExternalTestSetId has a value, and only then is the
            // allow flag checked.
            if (!allowExternalEntity && testSet.ExternalTestSetId.HasValue)
            {
                throw new CustomInvalidOperationException(
                    ApplicationErrorCode.InvalidOperation_External_Entity,
                    ErrorCodes.InvalidOperation_TestManagement_External_Entity,
                    new KeyValuePair<string, object>("id", testSetId));
            }

            return testSet;
        }

        private Task<TestSetEntity> GetTestSetInfo(Guid testSetId) => FindEntityByIdAsync(testSetId);

        /// <summary>
        /// Prefix match on key, name or any label name; the caller trims the term.
        /// </summary>
        private static IQueryable<TestSetEntity> HandleSearchRequest(IQueryable<TestSetEntity> testSets, string search)
            => testSets.Where(testSet => testSet.ObjKey.StartsWith(search) || testSet.Name.StartsWith(search) ||
                                         testSet.ObjectLabels.Any(label => label.Name.StartsWith(search)));

        /// <summary>
        /// Applies an assignment update that the caller has already worked out: the given test cases
        /// are assigned, the given assignments removed, in the caller's unit of work.
        /// </summary>
        private async Task InternalUpdateAssignmentsAsync(Guid testSetId, Guid[] testCaseIdsToAssign, Guid[] testCaseIdsToUnassign,
            Guid[] alreadyAssignedTestCaseIds, TestSetTestCaseAssignmentEntity[] assignmentsToUnassign, bool allowExternalEntity)
        {
            // The set is loaded first so a missing or refused set throws before any change is
            // made.
            var testSet = await GetTestSetEntityByIdAsync(testSetId, allowExternalEntity);

            // Except yields distinct ids not already assigned; for example, a request for A, A and
            // C with A already assigned adds only C. Each new row gets the set's project and the
            // current tenant.
            var toAdd = testCaseIdsToAssign.Except(alreadyAssignedTestCaseIds)
                .Select(testCaseId => new TestSetTestCaseAssignmentEntity { TestSetId = testSetId, TestCaseId = testCaseId, ProjectId = testSet.ProjectId }.WithTenantId(_operationContextAccessor))
                .ToList();
            // Adding and removing only mark changes in the context; nothing is written here, and
            // saving is left to the caller's unit of work.
            var assignments = GetDbContext().Set<TestSetTestCaseAssignmentEntity>();
            assignments.AddRange(toAdd);
            assignments.RemoveRange(assignmentsToUnassign);

            // When nothing is added or removed, no command and no events are sent.
            if (toAdd.Count == 0 && assignmentsToUnassign.Length == 0)
                return;

            // Any real change sends a TrackModification for the test set, typed as a test set
            // assignment change.
            await _simpleServiceBus.Send<TrackModification>(new TrackModification { ObjectType = ObjectType.TestSetTestCaseAssignment, ObjectId = testSetId }.UseCommandContext(_operationContextAccessor));

            if (toAdd.Count > 0)
            {
                // The assigned event carries only the test set id, not the ids that were added.
                await _simpleServiceBus.Publish<AssignedTestCasesToTestSet>(new AssignedTestCasesToTestSet { Id = testSetId }.UseEventContext(_operationContextAccessor));
            }

            if (testCaseIdsToUnassign.Length > 0)
            {
                // Whether this event is sent depends on the passed ids, while its payload is
                // mapped from the removed assignment rows.
                await _simpleServiceBus.Publish<TestCasesUnassignedFromTestSet>(_mapper.Map<TestCasesUnassignedFromTestSet>(assignmentsToUnassign).UseEventContext(_operationContextAccessor));
            }
        }

        /// <summary>
        /// The test cases assigned to the set, and those of them that can run: not deleted and, for
        /// an internal set, not synchronised from a connector.
        /// </summary>
        private async Task<(List<TestCaseEntity> TestCases, List<TestCaseEntity> RunnableTestCases)> GetAllAssignedTestCasesAsync(Guid testSetId, bool isInternal)
        {
            // The test cases are loaded through the assignments with no filter, so deleted ones
            // are included; they are filtered in memory below.
            var testCases = await GetQueryable<TestSetTestCaseAssignmentEntity>()
                .Where(assignment => assignment.TestSetId == testSetId)
                .Select(assignment => assignment.TestCase)
                .ToListAsync(CancellationToken);

            // For an internal set, a deleted case and a case with a ConnectorTestCaseId are both
            // left out; for a non-internal set, only deleted cases are left out.
            var runnableTestCases = testCases
                .Where(testCase => !testCase.IsDeleted && (!isInternal || testCase.ConnectorTestCaseId == null))
                .ToList();

            return (testCases, runnableTestCases);
        }

        /// <summary>
        /// An automated run needs an automation: only test cases linked to one are run.
        /// </summary>
        private static List<TestCaseEntity> GetRunnableTestCases(IEnumerable<TestCaseEntity> runnableTestCases, Guid testSetId)
            => runnableTestCases.Where(testCase => testCase.AutomationId.HasValue).ToList();

        /// <summary>
        /// Tracks the execution start with its properties and how many test cases were assigned and
        /// runnable.
        /// </summary>
        private void SendTestExecutionTelemetryEvent(IEnumerable<TestCaseEntity> runnableTestCases, IEnumerable<TestCaseEntity> testCases, Dictionary<string, string> executionProps)
        {
            // Without a telemetry service, nothing is tracked.
            if (_telemetry == null)
                return;

            // The execution properties are added as dimensions before the metrics and the event
            // below are tracked.
            foreach (var property in executionProps)
            {
                _telemetry.AddCustomDimension(property.Key, property.Value);
            }

            // Both sequences are counted here, so they are enumerated once each.
            _telemetry.TrackMetric("TestCasesCount", testCases.Count());
            _telemetry.TrackMetric("RunnableTestCasesCount", runnableTestCases.Count());
            _telemetry.TrackEvent(TelemetryEvents.TestExecutionCreate);
        }

        public async Task<PagingModel<TestSetTestCaseAssignmentDto>> GetAllTestSetTestCaseAssignmentsAsync(TestSetTestCaseAssignmentsRequestModel request)
        {
            // Only the request's project is searched; the join then keeps just the assignments
            // that belong to that project's test sets.
            var testSets = GetQueryable<TestSetEntity>().Where(testSet => testSet.ProjectId == request.ProjectId);

            var joined = testSets.Join(GetQueryable<TestSetTestCaseAssignmentEntity>(),
                    testSet => testSet.Id,
                    assignment => assignment.TestSetId,
                    (testSet, assignment) => assignment);

            // Sorting happens only when an order is given; otherwise the rows come in whatever
            // order the database returns.
            if (!request.OrderBy.IsNullOrWhiteSpace())
            {
                joined = joined.Sort(request.OrderBy);
            }

            // Top and Skip from the request decide the page, and the assignment rows are mapped to
            // DTOs.
            var result = await PagingModel<TestSetTestCaseAssignmentDto>.PagingSkipTakeAsync(_mapper, joined,
                request.Top, request.Skip, CancellationToken);
            return result;
        }

        public async Task<IEnumerable<Guid>> GetAssignedTestCaseIdsAsync(Guid testSetId)
        {
            // Returns the test cases ids that are assigned to the test set
            return await GetQueryable<TestSetTestCaseAssignmentEntity>()
                .Where(testSet => testSet.TestSetId == testSetId)
                .Select(testSet => testSet.TestCaseId).ToListAsync(CancellationToken);
        }

        public async Task<PagingModel<TestSetDto>> GetAsync(TestSetsRequestModel testSetsRequestModel)
        {
            // The request is written to the debug log through its string form.
            _logger.LogDebug($"GetAsync {testSetsRequestModel}");

            // The key is transformed before the OrderBy check below, so Sort receives the
            // transformed value.
            testSetsRequestModel?.TransformOrderByKey(SortingConstants.ObjKey, SortingConstants.Created);

            var testSets = GetQueryable().Where(testSet => testSet.ProjectId == testSetsRequestModel.ProjectId);
            if (!string.IsNullOrWhiteSpace(testSetsRequestModel.Search))
            {
                // The trimmed term is written back to the request model; for example, " TS-1 "
                // becomes "TS-1" and is then matched as a prefix of key, name or any label name.
                testSetsRequestModel.Search = testSetsRequestModel.Search.Trim();
                testSets = testSets.Where(testSet => 
                    testSet.ObjKey.StartsWith(testSetsRequestModel.Search) || 
                    testSet.Name.StartsWith(testSetsRequestModel.Search) ||
                    testSet.ObjectLabels.Any(objectLabel => objectLabel.Name.StartsWith(testSetsRequestModel.Search)));
            }

            if (testSetsRequestModel.UpdatedBy.HasValue)
            {
                // This filter keeps only the sets whose last update was made by the given user.
                testSets = testSets.Where(testSet => testSet.UpdatedBy == testSetsRequestModel.UpdatedBy.Value);
            }

            // As with the assignments listing, no order is applied unless the request names one.
            if (!string.IsNullOrWhiteSpace(testSetsRequestModel.OrderBy))
            {
                testSets = testSets.Sort(testSetsRequestModel.OrderBy);
            }

            return await PagingModel<TestSetDto>.PagingSkipTakeAsync(_mapper, testSets, testSetsRequestModel.Top,
                testSetsRequestModel.Skip, CancellationToken);
        }

        public async Task<TestSetDto> GetByIdAsync(Guid testSetId)
        {
            // No related data is included, so only the test set's own columns are loaded and
            // mapped.
            var testSet = await GetQueryable<TestSetEntity>()
                .FirstOrDefaultAsync(testSet => testSet.Id == testSetId, CancellationToken);

            return _mapper.Map<TestSetDto>(testSet);
        }
    }
}
