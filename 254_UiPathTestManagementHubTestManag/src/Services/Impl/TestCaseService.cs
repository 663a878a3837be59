/*
 * Serves test cases stored in TestManagementDbContext: it creates them, finds them by id,
 * automation id or key, lists them filtered and paged, and exports them to an Excel workbook.
 * Every read starts from GetQueryable, and filters, search and sorting are composed onto that
 * IQueryable before anything is materialized. Private helpers keep an automation link consistent:
 * EnsureAutomationIsUnique refuses a second link to one automation, SetSystemLabelAsync brings the
 * system "automated" label in line with the link, and HandleAutomationChanged sends affected
 * external test sets for synchronization. TrackObjectModification sends one TrackModification per
 * id, and TriggerTestCaseCleanUpAsync queues a background cleanup for a test case id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Orchestrator.Abstractions;
using UiPath.TestManagementHub.TestManagement.Abstractions;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.Processors;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Helper;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.BackgroundTasks;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    [UnitOfWork]
    public partial class TestCaseService : BaseEntityWithIdService<TestManagementDbContext, TestCaseEntity, TestCaseDto>, ITestCaseService, ICloneService<CloneTestCase>, ITestCaseQueryService
    {
        private readonly IProjectSettingsService _projectSettingsService;
        private readonly IObjectLabelService _objectLabelService;
        private readonly ICustomFieldValueService _customFieldValueService;
        private readonly IProjectService _projectService;
        private readonly ApplicationConfiguration _applicationConfiguration;
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly IUserService _userService;
        /// <summary>
        /// Queue used by TriggerTestCaseCleanUpAsync to schedule CleanUpBackgroundTaskHandler work.
        /// </summary>
        private readonly IBackgroundTaskService<CoreBackgroundTask> _backgroudTaskService;
        private readonly IObjectsByLabelFilterProcessor<TestCaseEntity> _objectsByLabelFilterProcessor;
        private const string IsAutomationChangingProperty = "automationChanging";
        private const string AllowExternalEntityProperty = "allowExternalEntity";
        /// <summary>
        /// Decides in HandleSearchRequest between SQL Server full-text search and a plain prefix
        /// match.
        /// </summary>
        private readonly SearchConfiguration _searchConfiguration;

        /// <summary>
        /// Most dependencies are checked and throw ArgumentNullException when null;
        /// objectsByLabelFilterProcessor, taskService and searchConfiguration are stored as given.
        /// </summary>
        public TestCaseService(
            IDbContextProvider<TestManagementDbContext> dbContextProvider,
            IServiceUtilities<TestCaseService> serviceUtilities,
            IProjectSettingsService projectSettingsService,
            IObjectLabelService objectLabelService,
            IUserService userService,
            IServiceScopeFactory serviceScopeFactory,
            ICustomFieldValueService customFieldValueService,
            IProjectService projectService,
            IObjectsByLabelFilterProcessor<TestCaseEntity> objectsByLabelFilterProcessor,
            IBackgroundTaskService<CoreBackgroundTask> taskService,
            IOptions<ApplicationConfiguration> applicationCofiguration,
            IOptions<SearchConfiguration> searchConfiguration
        ) : base(dbContextProvider, serviceUtilities)
        {
            _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
            _projectSettingsService = projectSettingsService ?? throw new ArgumentNullException(nameof(projectSettingsService));
            _objectLabelService = objectLabelService ?? throw new ArgumentNullException(nameof(objectLabelService));
            _customFieldValueService = customFieldValueService ?? throw new ArgumentNullException(nameof(customFieldValueService));
            _projectService = projectService ?? throw new ArgumentNullException(nameof(projectService));
            _userService = userService ?? throw new ArgumentNullException(nameof(userService));
            // The options Value is read once here, so this instance keeps the configuration that
            // was current when it was constructed.
            _applicationConfiguration = (applicationCofiguration ?? throw new ArgumentNullException(nameof(applicationCofiguration))).Value;
            _objectsByLabelFilterProcessor = objectsByLabelFilterProcessor;
            _backgroudTaskService = taskService;
            _searchConfiguration = searchConfiguration.Value;
        }

        /// <summary>
        /// Commands are sent one at a time in array order. An empty array sends nothing, and if one
        /// send throws, the ids after it are not sent. Each command is stamped with the current
        /// operation context through UseCommandContext.
        /// </summary>
        private async Task TrackObjectModification(
            ObjectType objectType,
            Guid[] objectIds)
        {
            foreach (var objectId in objectIds)
            {
                var command = new TrackModification
                {
                    ObjectType = objectType,
                    ObjectId = objectId,
                }.UseCommandContext(_operationContextAccessor);
                await _simpleServiceBus.Send<TrackModification>(command);
            }
        }

        /// <summary>
        /// An automation may be linked to one test case only; linking it to a second one is refused
        /// before anything is written.
        /// </summary>
        private async Task EnsureAutomationIsUnique(Guid? automationId)
        {
            // The pattern both rejects null and unwraps the value; null means no link is
            // requested, so there is nothing to check.
            if (automationId is not Guid id)
                return;

            // The query looks at every visible test case, including the one being changed, so
            // linking a case again to the automation it already holds also throws.
            if (await GetQueryable().AnyAsync(testCase => testCase.AutomationId == id, CancellationToken))
            {
                throw new CustomDuplicateUniqueConstraintException(
                    ErrorCodes.ResponseError_UpdateTestCaseAutomationId_AutomationId_Already_Linked,
                    new KeyValuePair<string, object>("automationId", id));
            }
        }

        /// <summary>
        /// Keeps the system "automated" label in step with the automation link: present while the
        /// test case is linked, removed when it is not. A user label of that name gives way to the
        /// system one, as TestStepService does for "manual".
        /// </summary>
        private async Task SetSystemLabelAsync(TestCaseEntity entity, Guid correlationId)
        {
            // The label text is the enum member's name, so it stays tied to
            // SystemLabelName.automated.
            var labelName = SystemLabelName.automated.ToString();
            var existingLabel = await _objectLabelService.GetLabelByObjectIdAndName(entity.Id, entity.ProjectId, labelName);
            var isAutomated = entity.AutomationId.HasValue;

            // A label is removed for either of two reasons: it is a user label of the same name,
            // which is removed even while linked so a system label can take its place, or the case
            // is no longer linked. Example: a user "automated" label on a linked case is deleted
            // here and recreated as a system label below; a system label on an unlinked case is
            // deleted and not recreated.
            if (existingLabel != null && (!existingLabel.SystemLabel || !isAutomated))
            {
                await _objectLabelService.DeleteAsync(new DeleteObjectLabel
                {
                    CorrelationId = correlationId,
                    ObjectId = entity.Id,
                    Label = labelName
                });
                // Clearing the local reference lets the next check recreate the label in this same
                // call.
                existingLabel = null;
            }

            // A system label that already exists on a linked case is left alone, so repeated calls
            // never add a second label.
            if (existingLabel == null && isAutomated)
            {
                await _objectLabelService.CreateAsync(new CreateObjectLabel
                {
                    CorrelationId = correlationId,
                    ObjectId = entity.Id,
                    ObjectType = ObjectType.TestCase,
                    ProjectId = entity.ProjectId,
                    Label = labelName,
                    SystemLabel = true
                });
            }
        }

        /// <summary>
        /// A changed automation link changes which external test sets may run the test case: those
        /// of the project for an automated case, those it is assigned to otherwise; they are sent
        /// for synchronization.
        /// </summary>
        private async Task HandleAutomationChanged(TestCaseEntity entity)
        {
            // Only test sets of the same project that carry an external id can need
            // synchronization.
            var testSets = GetQueryable<TestSetEntity>()
                .Where(testSet => testSet.ProjectId == entity.ProjectId && testSet.ExternalTestSetId != null);
            // A linked case sends every external test set of the project; an unlinked case sends
            // only the sets it is assigned to. Example: a project with three external sets, one
            // holding this case, yields three ids after linking and one after unlinking.
            if (entity.AutomationId == null)
            {
                testSets = testSets.Where(testSet => testSet.TestSetTestCaseAssignments.Any(assignment => assignment.TestCaseId == entity.Id));
            }

            // ExternalTestSetId.Value is read only for rows already filtered to a non-null id.
            var externalTestSets = await testSets
                .Select(testSet => new { ExternalTestSetId = testSet.ExternalTestSetId.Value, testSet.Source })
                .ToListAsync(CancellationToken);
            // No command is sent when no external test set matches.
            if (externalTestSets.Count == 0)
                return;

            // All matches travel in one command as (external id, source) pairs.
            await _simpleServiceBus.Send<SynchronizeExternalTestSets>(new SynchronizeExternalTestSets
            {
                ProjectId = entity.ProjectId,
                ExternalTestSetIds = externalTestSets.Select(testSet => (testSet.ExternalTestSetId, testSet.Source)).ToList()
            }.UseCommandContext(_operationContextAccessor));
        }

        /// <summary>
        /// Queues the background cleanup of a deleted test case, as TestExecutionService does for
        /// executions.
        /// </summary>
        private async Task TriggerTestCaseCleanUpAsync(Guid testCaseId)
        {
            // The task carries the current correlation id and tenant key so the handler runs under
            // the same operation context; it is retried up to 5 times with a 600-second timeout.
            await _backgroudTaskService.EnqueueAsync<CleanUpBackgroundTaskHandler>(
                new ObjectCleanUpArgs
                {
                    ObjectType = ObjectType.TestCase,
                    ObjectId = testCaseId
                },
                new BackgroundTaskOptions
                {
                    CorrelationId = _operationContextAccessor.OperationContext.CorrelationId,
                    TenantId = _operationContextAccessor.OperationContext.TenantKey,
                    MaxRetries = 5,
                    Timeout = TimeSpan.FromSeconds(600),
                });
        }

        /// <summary>
        /// The project's test cases, narrowed by the test set, requirement, automation, updater and
        /// search filters that are given, sorted when asked.
        /// </summary>
        private IQueryable<TestCaseEntity> FetchTestCasesAndApplyFilters(TestCasesRequestModel requestModel)
        {
            // Called before the OrderBy check below, so any change it makes to the sort key is
            // what Sort later reads.
            requestModel?.TransformOrderByKey(SortingConstants.ObjKey, SortingConstants.Created);
            var query = GetQueryable();

            // Each filter is added only when its value is given, and all of them combine with AND;
            // a request with none of them returns every test case GetQueryable exposes.
            if (requestModel.ProjectId.HasValue)
                query = query.Where(testCase => testCase.ProjectId == requestModel.ProjectId.Value);

            // Test set and requirement filters go through the assignment collections, so only
            // cases with a matching assignment row remain.
            if (requestModel.TestSetId.HasValue)
                query = query.Where(testCase => testCase.TestSetTestCaseAssignments.Any(assignment => assignment.TestSetId == requestModel.TestSetId.Value));

            if (requestModel.RequirementId.HasValue)
                query = query.Where(testCase => testCase.RequirementTestCaseAssignments.Any(assignment => assignment.RequirementId == requestModel.RequirementId.Value));

            // When false, linked and unlinked cases are both kept; there is no filter for linked
            // only.
            if (requestModel.OnlyNotAutomated)
                query = query.Where(testCase => testCase.AutomationId == null);

            if (requestModel.UpdatedBy.HasValue)
                query = query.Where(testCase => testCase.UpdatedBy == requestModel.UpdatedBy.Value);

            // Whitespace-only search text is ignored; otherwise it is trimmed before matching.
            if (!string.IsNullOrWhiteSpace(requestModel.Search))
                query = HandleSearchRequest(query, requestModel.Search.Trim());

            // Sorting comes last and no paging happens here; callers apply Skip and Top
            // themselves.
            if (!string.IsNullOrWhiteSpace(requestModel.OrderBy))
                query = query.Sort(requestModel.OrderBy);

            return query;
        }

        /// <summary>
        /// As for requirements: full-text prefix search on SQL Server, else a prefix match on key,
        /// name or any label name.
        /// </summary>
        private IQueryable<TestCaseEntity> HandleSearchRequest(IQueryable<TestCaseEntity> testCases, string search)
        {
            // Lucene's Escape backslash-escapes query syntax characters, and spaces become '?', so
            // the text stays one quoted prefix term for CONTAINS. Example: "login page" becomes
            // "login?page" and then "\"login?page*\"".
            if (_searchConfiguration.SearchProvider == SearchProvider.Sql)
            {
                search = Lucene.Net.QueryParsers.Classic.QueryParserBase.Escape(search.Trim()).Replace(' ', '?');
                search = string.Format(System.Globalization.CultureInfo.InvariantCulture, "\"{0}*\"", search);
                return testCases.Where(testCase => SqlServerDbFunctionsExtensions.Contains(EF.Functions, testCase.ObjKey, search) ||
                                                   SqlServerDbFunctionsExtensions.Contains(EF.Functions, testCase.Name, search) ||
                                                   testCase.ObjectLabels.Any(label => SqlServerDbFunctionsExtensions.Contains(EF.Functions, label.Name, search)));
            }

            // The fallback matches only at the start of key, name or a label name; example: "TC-1"
            // finds keys TC-1 and TC-12 but not ATC-1. Case sensitivity depends on the database
            // collation.
            return testCases.Where(testCase => testCase.ObjKey.StartsWith(search) || testCase.Name.StartsWith(search) ||
                                               testCase.ObjectLabels.Any(label => label.Name.StartsWith(search)));
        }

        /// <summary>
        /// Create a new <see cref="TestCaseEntity"/>.
        /// </summary>
        /// <param name="createTestCase"> An instance of the <see cref="CreateTestCase" /> object that provides the creation data. </param>
        public async Task<TestCaseDto> CreateAsync(CreateTestCase createTestCase)
        {
            // All creation logic lives in CreateEntityAsync; this method only maps the saved
            // entity to a DTO.
            TestCaseEntity entity = await CreateEntityAsync(createTestCase);
            return _mapper.Map<TestCaseDto>(entity);
        }

        /// <summary>
        /// Creates a new <see cref="TestCaseEntity"/> from <see cref="TestCase"/>.
        /// </summary>
        /// <param name="createTestCase"> An instance of the <see cref="CreateTestCaseFromProjectImport"/> object that provides the creation data along with the <see cref="TestCase"/> object. </param>
        public async Task<TestCaseDto> CreateFromProjectImportAsync(CreateTestCaseFromProjectImport createTestCase)
        {
            // Shares CreateEntityAsync with CreateAsync, and the result is mapped the same way.
            TestCaseEntity entity = await CreateEntityAsync(createTestCase);

            return _mapper.Map<TestCaseDto>(entity);
        }

        public async Task<IEnumerable<TestCaseDto>> GetAllAsync()
        {
            // The query below runs while the operation context carries
            // WithProjectFilteringDisabled; the using declaration ends that scoped setting when
            // the method returns.
            using var disableDbSubscribers = _operationContextAccessor.SetScoped(static ctx => ctx.WithProjectFilteringDisabled());

            var mapper = _mapper;

            // The whole set is loaded into memory without paging.
            var foundEntities = await GetQueryable().ToListAsync(CancellationToken);

            return mapper.Map<IEnumerable<TestCaseDto>>(foundEntities);
        }

        public async Task<PagingModel<TestCaseDto>> GetAsync(TestCasesRequestModel requestModel)
        {
            _logger.LogDebug("{Method}() - {Request}", nameof(GetAsync), requestModel);

            var testCases = FetchTestCasesAndApplyFilters(requestModel);

            // Skip and Top from the request go to PagingSkipTakeAsync, which pages the
            // already-filtered query and maps it to DTOs.
            return await PagingModel<TestCaseDto>.PagingSkipTakeAsync(
                _mapper,
                testCases,
                requestModel.Top,
                requestModel.Skip,
                CancellationToken);
        }

        /// <summary>
        /// Reads the filtered test cases page by page into a DataTable and turns it into a
        /// workbook. The caller's request model is changed in place: its Skip and Top end with the
        /// values of the last page requested.
        /// </summary>
        public async Task<CustomFileDto> GetExportableFileAsync(TestCasesFilterRequestModel testCasesFilterRequestModel, string frontEndUrl, string projectKey)
        {
            var per_page_length = _applicationConfiguration.MaxDownloadExcelObjectPerPage;
            var testCaseDataTable = new DataTable(nameof(ObjectType.TestCase));
            testCaseDataTable.Columns.AddRange(new[]{
            new DataColumn(nameof(TestCaseColumns.ObjKey)),
            new DataColumn(nameof(TestCaseColumns.Name)),
            new DataColumn(nameof(TestCaseColumns.Description)),
            new DataColumn(nameof(TestCaseColumns.Labels)),
            new DataColumn(nameof(TestCaseColumns.CreatedBy)),
            new DataColumn(nameof(TestCaseColumns.Created)),
            new DataColumn(nameof(TestCaseColumns.UpdatedBy)),
            new DataColumn(nameof(TestCaseColumns.Updated)),
            new DataColumn(nameof(TestCaseColumns.CustomFieldValue)),
            new DataColumn(nameof(TestCaseColumns.Requirements)),
            new DataColumn(nameof(TestCaseColumns.Manual)),
            new DataColumn(nameof(TestCaseColumns.Automated))
            });

            var currentPage = 1;
            while (true)
            {
                // Example with a page size of 500: page 1 skips 0, page 2 skips 500, page 3 skips
                // 1000.
                testCasesFilterRequestModel.Skip = (currentPage - 1) * per_page_length;
                testCasesFilterRequestModel.Top = per_page_length;
                var testCasesList = await GetExportableAsync(testCasesFilterRequestModel);

                foreach (var item in testCasesList)
                {
                    // Values must follow the column order declared above. Manual and Automated are
                    // always opposite booleans taken from AutomationId, and requirements are
                    // joined with " \n" so each sits on its own line within the cell.
                    testCaseDataTable.Rows.Add(
                        item.ObjKey,
                        item.Name,
                        item.Description,
                        string.Join(", ", item.ObjectLabels),
                        item.CreatedByUsername,
                        item.Created,
                        item.UpdatedByUsername,
                        item.Updated,
                        string.Join(", ", item.CustomeFieldValues),
                        string.Join(" \n", item.Requirements),
                        item.AutomationId == null,
                        item.AutomationId != null
                    );
                }

                // A page shorter than the page size ends the loop. When the total is an exact
                // multiple of the page size, one more request returns zero rows and ends it.
                if (testCasesList.Count < per_page_length)
                {
                    break;
                }
                currentPage++;
            }

            // The workbook is built from the table together with frontEndUrl and projectKey.
            return DataExportHelper.CreateNativeExcelWorkBook(ObjectType.TestCase, frontEndUrl, projectKey, testCaseDataTable);
        }

        /// <summary>
        /// Gets an enumerable of test case <see cref="TestCaseDto"/> by their ids.
        /// </summary>
        /// <param name="testCaseIds">A list of test case ids.</param>
        /// <returns>All found test cases mapped as an enumerable of <see cref="TestCaseDto"/></returns>
        public async Task<IEnumerable<TestCaseDto>> GetBatchAsync(List<Guid> testCaseIds)
        {
            // The ids are logged as one comma-separated string.
            _logger.LogDebug(
                "{Method}() - {TestCaseIds}",
                nameof(GetBatchAsync),
                string.Join(',', testCaseIds?.ToArray()));

            // Contains on the list becomes an IN filter; ids with no match are simply absent, and
            // a repeated id still yields one entity.
            var foundEntities = await GetQueryable()
                .Where(ts => testCaseIds.Contains(ts.Id))
                .ToListAsync(CancellationToken);

            return _mapper.Map<IEnumerable<TestCaseDto>>(foundEntities);
        }

        /// <summary>
        /// Gets a test case <see cref="TestCaseDto"/> by its id.
        /// </summary>
        /// <param name="testCaseId">The test case id.</param>
        /// <exception cref="CustomNotFoundException">Occurs when the test case is not found.</exception>
        /// <returns>The test case mapped as a <see cref="TestCaseDto"/>.</returns>
        public Task<TestCaseDto> GetByIdAsync(System.Guid testCaseId)
        {
            // In order not to change the contract and to avoid creating a new endpoint/service relying on
            //   the old behavior (throwNotFoundWhenNull: false) for all current usages, we default this
            //   to true. In the future, we can opt for either returning nullable stuff from handlers
            //   and defaulting this argument to false, or we may create a new method/service/endpoint.
            return GetEntityAsDtoByIdAsync(testCaseId, true);
        }

        /// <summary>
        /// Gets the automation id by the test case id.
        /// </summary>
        /// <param name="id">the id.</param>
        /// <returns>The automation id by the test case id.</returns>
        public async Task<Guid?> GetAutomationIdByIdAsync(Guid id)
        {
            // Returns null both when the test case does not exist and when it has no automation,
            // so callers cannot tell the two apart. Id filtering gives at most one row.
            return await GetQueryable()
                .Where(tc => tc.Id == id)
                .Select(tc => tc.AutomationId)
                .SingleOrDefaultAsync(CancellationToken);
        }

        /// <summary>
        /// Unlike GetByAutomationIdAsync, there is no option to skip the not-found error.
        /// </summary>
        public async Task<Guid> GetIdByAutomationIdAsync(Guid automationId)
        {
            var testCaseId = await GetQueryable()
                .Where(tc => tc.AutomationId == automationId)
                .Select(tc => tc.Id)
                .FirstOrDefaultAsync(CancellationToken);

            // FirstOrDefault yields Guid.Empty when nothing matches, and that value is treated as
            // not found.
            if (testCaseId == Guid.Empty)
            {
                throw new CustomNotFoundException(ErrorCodes.NotFound_TestCase, new KeyValuePair<string, object>("automationId", automationId));
            }

            return testCaseId;
        }

        /// <summary>
        /// Gets a test case <see cref="TestCaseDto"/> by its mapped automation id.
        /// </summary>
        /// <param name="automationId">The test case's mapped automation id.</param>
        /// <returns>The test case mapped as a <see cref="TestCaseDto"/>; otherwise, if not found, throws a <see cref="CustomNotFoundException"/> when <paramref name="throwNotFound"/> is set, or returns null.</returns>
        public async Task<TestCaseDto> GetByAutomationIdAsync(Guid automationId, bool throwNotFound = true)
        {
            // While EnsureAutomationIsUnique guards every link, at most one test case matches.
            var testCaseEntity = await GetQueryable().FirstOrDefaultAsync(tc => tc.AutomationId == automationId, CancellationToken);

            if (testCaseEntity is null && throwNotFound)
            {
                throw new CustomNotFoundException(ErrorCodes.NotFound_TestCase, new KeyValuePair<string, object>("automationId", automationId));
            }

            return _mapper.Map<TestCaseDto>(testCaseEntity);
        }


        public async Task<IEnumerable<TestCaseDto>> GetByAutomationIdsAsync(IList<Guid> automationIds)
        {
            // Entities are read without change tracking. The null check comes before
            // AutomationId.Value, so unlinked cases are excluded.
            var entities = await GetQueryable()
                .AsNoTracking()
                .Where(x => x.AutomationId != null && automationIds.Contains(x.AutomationId.Value))
                .ToListAsync(CancellationToken);

            return _mapper.Map<IEnumerable<TestCaseDto>>(entities);
        }

        public async Task<IEnumerable<TestCaseDto>> GetTestCasesWithAutomationsAsync(Guid projectId, IList<Guid> testCaseIds)
        {
            // A case must be in the given project, be in the id list and have an automation; ids
            // that fail any of these are dropped silently.
            var entities = await GetQueryable()
                .AsNoTracking()
                .Where(x => x.ProjectId == projectId && testCaseIds.Contains(x.Id) && x.AutomationId != null)
                .ToListAsync(CancellationToken);

            return _mapper.Map<IEnumerable<TestCaseDto>>(entities);
        }

        public async Task<TestCaseDto> GetByObjKeyAsync(string objKey)
        {
            // If several test cases share the key, the one created last is returned.
            var testCaseEntity = await GetQueryable()
                .Where(testCase => testCase.ObjKey == objKey)
                .OrderByDescending(testCase => testCase.Created)
                .FirstOrDefaultAsync(CancellationToken);

            if (testCaseEntity is null)
            {
                throw new CustomNotFoundException(ErrorCodes.NotFound_TestCase, new KeyValuePair<string, object>("objKey", objKey));
            }

            return MapToDto(testCaseEntity);
        }

        public Task<bool> CheckIfExistsAsync(Guid testCaseId)
        {
            // Delegates to CheckEntityExistsAsync with the same id.
            return CheckEntityExistsAsync(testCaseId);
        }
    }
}
