/*
 * Manages test executions. Each create, start, finish, import and update call passes its command
 * to the base class's CreateEntityAsync or UpdateEntityAsync with the target id and maps the
 * stored entity to a DTO. List queries build one filtered query from the request, optionally
 * convert it to stats views, and page it last with Top and Skip. Export repeats the stats query
 * page by page into a DataTable and turns it into an Excel workbook. Delete removes the execution,
 * then soft-deletes its test case logs through a service resolved from a new DI scope.
 */
using System.Data;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Helper;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Orchestrator.Abstractions.RequestModels;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public partial class TestExecutionService : BaseEntityWithIdService<TestManagementDbContext, TestExecutionEntity, TestExecutionDto>, ITestExecutionService, ITestExecutionQueryService
    {
        /// <summary>
        /// Options snapshot taken once in the constructor; MaxDownloadExcelObjectPerPage sets the
        /// export page size.
        /// </summary>
        private readonly ApplicationConfiguration _applicationConfiguration;
        /// <summary>
        /// Used only by DeleteAsync, to resolve the test case log service inside a scope that this
        /// class creates and disposes.
        /// </summary>
        private readonly IServiceScopeFactory _serviceScopeFactory;

        /// <summary>
        /// Error code the base class uses when a looked-up execution does not exist.
        /// </summary>
        protected override string ErrorMessageNotFound => ErrorCodes.NotFound_TestExecution;

        public TestExecutionService(IDbContextProvider<TestManagementDbContext> dbContextProvider,
            IServiceUtilities<TestExecutionService> serviceUtilities,
            IOptions<ApplicationConfiguration> applicationCofiguration,
            IServiceScopeFactory serviceScopeFactory)
            : base(dbContextProvider, serviceUtilities)
        {
            // A null options wrapper is rejected here; otherwise its Value is read once, so later
            // options changes are not seen.
            if (applicationCofiguration == null) throw new ArgumentNullException(nameof(applicationCofiguration));
            _applicationConfiguration = applicationCofiguration.Value;
            _serviceScopeFactory = serviceScopeFactory;
        }

        /// <summary>
        /// The create overloads differ only in command type; CreateEntityAsync does the persisting
        /// for each of them.
        /// </summary>
        public async Task<TestExecutionDto> CreateAsync(CreateTestExecution createTestExecution)
        {
            var entity = await CreateEntityAsync(createTestExecution);
            return MapToDto(entity);
        }

        public async Task<TestExecutionDto> CreateFromProjectImportAsync(CreateTestExecutionFromProjectImport createTestExecution)
        {
            var entity = await CreateEntityAsync(createTestExecution);
            return MapToDto(entity);
        }

        public async Task<TestExecutionDto> CreateFromImportAsync(CreateTestExecutionFromImport createTestExecutionFromImport)
        {
            var entity = await CreateEntityAsync(createTestExecutionFromImport);
            return MapToDto(entity);
        }

        public async Task<TestExecutionDto> CreateFromStudioAsync(CreateTestExecutionFromStudio createTestExecutionFromStudio)
        {
            var entity = await CreateEntityAsync(createTestExecutionFromStudio);
            return MapToDto(entity);
        }

        public async Task<TestExecutionDto> UpdateFromImportAsync(UpdateTestExecutionFromImport updateTestExecutionFromImport)
        {
            var entity = await UpdateEntityAsync(updateTestExecutionFromImport, updateTestExecutionFromImport.Id);
            return MapToDto(entity);
        }

        public async Task<TestExecutionDto> StartAsync(StartTestExecution startTestExecution)
        {
            var entity = await UpdateEntityAsync(startTestExecution, startTestExecution.Id);
            return MapToDto(entity);
        }

        public async Task<TestExecutionDto> FinishAsync(FinishTestExecution finishTestExecution)
        {
            var entity = await UpdateEntityAsync(finishTestExecution, finishTestExecution.Id);
            return MapToDto(entity);
        }

        public async Task<TestExecutionDto> StartReExecutionAsync(StartTestReExecution startTestReExecution)
        {
            // A re-execution command names its target through TestExecutionId rather than Id.
            var entity = await UpdateEntityAsync(startTestReExecution, startTestReExecution.TestExecutionId);
            return MapToDto(entity);
        }

        public async Task<TestExecutionDto> FinishReExecutionAsync(FinishTestReExecution finishTestReExecution)
        {
            var entity = await UpdateEntityAsync(finishTestReExecution, finishTestReExecution.Id);
            return MapToDto(entity);
        }

        public async Task SetReportingDateAsync(SetReportingDate setReportingDate)
        {
            // Keyed by TestExecutionId, and nothing is returned to the caller.
            var entity = await UpdateEntityAsync(setReportingDate, setReportingDate.TestExecutionId);
            MapToDto(entity);
        }

        public async Task UpdateExecutionTypeAsync(UpdateExecutionType updateExecutionType)
        {
            // The updated entity is not mapped or returned.
            await UpdateEntityAsync(updateExecutionType, updateExecutionType.TestExecutionId);
        }

        public async Task<PagingModel<TestExecutionWithStatsDto>> GetWithStatsAsync(TestExecutionsRequestModel requestModel)
        {
            // Filtering is applied first and the stats conversion is added to the same query, so
            // the Top and Skip paging below applies to the converted rows.
            var testExecutionEntities = GetFilteredQueryForPaging(requestModel);
            var testExecutionWithStats = ConvertToTestExecutionWithStatsViews(testExecutionEntities);

            return await PagingModel<TestExecutionWithStatsDto>.PagingSkipTakeAsync(_mapper, testExecutionWithStats, requestModel.Top, requestModel.Skip, CancellationToken);
        }

        public async Task<PagingModel<TestExecutionDto>> GetAsync(TestExecutionsRequestModel requestModel)
        {
            // Same filtered query as GetWithStatsAsync, but paged and mapped without the stats
            // conversion.
            var testExecutionEntities = GetFilteredQueryForPaging(requestModel);

            return await PagingModel<TestExecutionDto>.PagingSkipTakeAsync(_mapper, testExecutionEntities, requestModel.Top, requestModel.Skip, CancellationToken);
        }

        public async Task<CustomFileDto> GetExportableFileWithStatsAsync(TestExecutionsFilterRequestModel testExecutionsFilterRequestModel, string frontEndUrl, string projectKey)
        {
            // Page size for each fetch in the export loop below.
            int perPageLength = _applicationConfiguration.MaxDownloadExcelObjectPerPage;

            DataTable testExecutionDataTable = new DataTable(ObjectType.TestExecution.ToString());
            // Column order must match the order of values in Rows.Add below, because rows are
            // added by position.
            testExecutionDataTable.Columns.AddRange(
                [
                    new DataColumn("Name"),
                    new DataColumn("Source"),
                    new DataColumn("Tests"),
                    new DataColumn("ExecutionFinished"),
                    new DataColumn("Duration"),
                    new DataColumn("ActivityStatus"),
                    new DataColumn("Results"),
                    new DataColumn("Id")
            ]);

            int currentPage = 0;
            List<TestExecutionWithStatsExportDto> testExecutionsList;
            // Fetches pages until one comes back short. With a page size of 500 and 1000 rows,
            // pages return 500, 500, then 0, and the empty third fetch ends the loop. The Skip and
            // Top writes change the caller's request model.
            do
            {
                currentPage += 1;
                // Page 1 gives Skip 0, and page 3 with size 500 gives Skip 1000.
                testExecutionsFilterRequestModel.Skip = (currentPage - 1) * perPageLength;
                testExecutionsFilterRequestModel.Top = perPageLength;
                testExecutionsList = await GetExportableWithStatsAsync(testExecutionsFilterRequestModel);

                foreach (var item in testExecutionsList)
                {
                    // Duration is the text of ExecutionFinished minus ExecutionStart, and Results
                    // joins the pass and fail counts into one string.
                    testExecutionDataTable.Rows.Add(
                        [
                            item.Name,
                            item.Source,
                            item.Total,
                            item.ExecutionFinished,
                            (item.ExecutionFinished - item.ExecutionStart).ToString(),
                            item.Status,
                            $"Passed: {item.Passed} , Failed: {item.Failed}",
                            item.Id
                        ]);
                }

            } while (testExecutionsList.Count >= perPageLength);

            // The front-end URL and project key are passed on with the table to build the
            // workbook.
            return DataExportHelper.CreateNativeExcelWorkBook(ObjectType.TestExecution, frontEndUrl, projectKey, testExecutionDataTable);
        }

        public async Task<TestExecutionDto> GetByIdAsync(Guid id)
        {
            // The mapping here uses _mapper directly rather than MapToDto.
            var entity = await GetTestExecutionEntity(id);
            return _mapper.Map<TestExecutionDto>(entity);
        }
        
        public async Task<TestExecutionWithStatsDto> GetByIdWithStatsAsync(Guid id)
        {
            // The query is filtered by id before the stats conversion. SingleOrDefaultAsync
            // returns null for no match and throws if more than one row matches.
            var entityQuery = GetQueryable().Where(c => c.Id == id);
            var entityQueryWithStats = ConvertToTestExecutionWithStatsViews(entityQuery);

            var entity = await entityQueryWithStats.SingleOrDefaultAsync(CancellationToken);

            if (entity == null)
            {
                // The missing id is attached to the not-found exception as a key-value pair.
                throw new CustomNotFoundException(ErrorCodes.NotFound_TestExecution, new KeyValuePair<string, object>("id", id));
            }

            var testExecutionWithStatsDto = _mapper.Map<TestExecutionWithStatsDto>(entity);

            // Test set details are added only when the execution references a set. If that set is
            // not found, TestSetObjKey and EnableCoverage keep their mapped values.
            if (testExecutionWithStatsDto.TestSetId != null)
            {
                var testSet = await GetQueryable<TestSetEntity>().Where(c => c.Id == testExecutionWithStatsDto.TestSetId).SingleOrDefaultAsync(CancellationToken);
                if (testSet != null)
                {
                    testExecutionWithStatsDto.TestSetObjKey = testSet.ObjKey;
                    testExecutionWithStatsDto.EnableCoverage = testSet.EnableCoverage;
                }
            }

            return testExecutionWithStatsDto;
        }

        public async Task DeleteAsync(DeleteTestExecution deleteTestExecution)
        {
            // The execution and its log ids are read before deletion. testCaseLogIds is null when
            // no execution matches the id.
            var entity = await GetQueryable().Where(c => c.Id == deleteTestExecution.Id).SingleOrDefaultAsync(CancellationToken);
            // Select is lazy, so the ids are produced only when BulkSoftDeleteAsync enumerates
            // them.
            var testCaseLogIds = entity?.TestCaseLogs.Select(x => x.Id);
            await DeleteEntityAsync(deleteTestExecution, deleteTestExecution.Id);
            // The scope, and every service resolved from it, is disposed when the method returns.
            using var scope = _serviceScopeFactory.CreateScope();
            var testCaseLogService = scope.ServiceProvider.GetRequiredService<Abstractions.ServiceInterfaces.ITestCaseLogService>();
            await testCaseLogService.BulkSoftDeleteAsync(testCaseLogIds, false);
        }
    }
}
