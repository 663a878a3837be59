/*
 * Stores and queries the log of each test case run within a test execution, and moves that log
 * through start, finish, defect linking, sync marking, result overrides, import, reordering,
 * export and deletion. Most writes go through the base service's CreateEntityAsync or
 * UpdateEntityAsync. Their OnBefore and OnAfter hooks at the end of the class set fields and
 * publish events by command type, so a new command needs a case there to do anything beyond its
 * mapped fields. Step logs, override results, defects, executions and background cleanup are
 * handed to the injected services. Multi-row writes run inside a transaction unit of work. Many
 * reads run inside Retry.IfThrowsAsync, fill a captured local, and are mapped to DTOs only after
 * the retry returns.
 */
using System.Data;
using System.Globalization;
using System.Linq.Expressions;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Helper;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

[UnitOfWork(true, null)]
public partial class TestCaseLogService : BaseEntityService<TestManagementDbContext, TestCaseLogEntity, TestCaseLogDto, TestCaseLogKey>, Abstractions.ServiceInterfaces.ITestCaseLogService,
    ITestCaseLogQueryService
{
    /// <summary>
    /// Settings read once at construction; only the export page size and the per-request test case
    /// limit are used here.
    /// </summary>
    private readonly ApplicationConfiguration _applicationConfiguration;
    private readonly ITestExecutionService _testExecutionService;
    private readonly ITestCaseService _testCaseService;
    private readonly ITestStepService _testStepService;
    private readonly ITestStepLogService _testStepLogService;
    private readonly IDefectService _defectService;
    private readonly IBackgroundTaskService<CoreBackgroundTask> _backgroudTaskService;
    private readonly IOverrideTestResultService _overrideTestResultService;
    /// <summary>
    /// Used only by the exclusion overload of GetAllByExecutionIdForTestCasesAsync, where it
    /// decides both which fetched logs collapse together and which excluded DTOs match them.
    /// </summary>
    private readonly IEqualityComparer<TestCaseLogDto> _logVariationComparer = new TestCaseLogTestCaseIdVariationIdComboComparer();

    public TestCaseLogService(IDbContextProvider<TestManagementDbContext> dbContextProvider,
        IServiceUtilities<TestCaseLogService> serviceUtilities,
        IOptions<ApplicationConfiguration> applicationCofiguration,
        ITestExecutionService testExecutionService,
        ITestCaseService testCaseService,
        ITestStepService testStepService,
        ITestStepLogService testStepLogService,
        IDefectService defectService,
        IBackgroundTaskService<CoreBackgroundTask> backgroudTaskService,
        IOverrideTestResultService overrideTestResultService
    ) : base(dbContextProvider, serviceUtilities)
    {
        // Only the options wrapper is checked for null; the other services are stored as given.
        if (applicationCofiguration == null)
           throw new ArgumentNullException(nameof(applicationCofiguration));

        _applicationConfiguration = applicationCofiguration.Value;
        _testExecutionService = testExecutionService;
        _testCaseService = testCaseService;
        _testStepService = testStepService;
        _testStepLogService = testStepLogService;
        _defectService = defectService;
        _backgroudTaskService = backgroudTaskService;
        _overrideTestResultService = overrideTestResultService;
    }

    /// <summary>
    /// Error code for a missing log; GetByIdAsync and GetOverrideResultByTestCaseLogIdAsync also
    /// throw with it directly.
    /// </summary>
    protected override string ErrorMessageNotFound => UiPath.TestManagementHub.Common.Validators.ErrorCodes.NotFound_TestCaseLog;

    /// <summary>
    /// Returns one DTO for each matching label and log pair, newest ExecutionEnd first. Labels join
    /// to logs by ObjectId against TestCaseId, so a test case that carries two of the requested
    /// labels yields each of its logs twice, once under each label name.
    /// </summary>
    public async Task<IEnumerable<TestCaseLogByTestCaseLabelDto>> GetByTestCaseLabelsAsync(IEnumerable<string> labels)
    {
        List<TestCaseLogByTestCaseLabelDto> objResult;

        // An empty label list returns at once without querying.
        if (!labels.Any())
        {
            return Enumerable.Empty<TestCaseLogByTestCaseLabelDto>();
        }

        var labelsQuery = GetQueryable<ObjectLabelEntity>()
                                        .Where(entity => labels.Contains(entity.Name))
                                        .Join(GetQueryable<TestCaseLogEntity>(),
                                                objLabel => objLabel.ObjectId,
                                                testCaseLog => testCaseLog.TestCaseId,
                                                (objLabel, testCaseLog) => new { Label = objLabel, TestCaseLog = testCaseLog })
                                        .OrderByDescending(testCaseLog => testCaseLog.TestCaseLog.ExecutionEnd)
                                        .Select(m => new
                                        {
                                            Label = m.Label,
                                            TestCaseLog = m.TestCaseLog
                                        });

        var entities = await labelsQuery.ToListAsync(CancellationToken);
        objResult = new List<TestCaseLogByTestCaseLabelDto>();
        if (entities?.Any() == true)
        {
            // The entity is mapped first and the label name is set afterwards, so the label name
            // replaces anything the mapper assigned to Label.
            entities.ForEach(result =>
            {
                var mapped = _mapper.Map<TestCaseLogByTestCaseLabelDto>(result.TestCaseLog);
                mapped.Label = result.Label.Name;
                objResult.Add(mapped);
            });
        }

        return objResult;

    }

    /// <summary>
    /// Looks up by the log's own Id, not the composite key; with throwNotFound false a missing log
    /// is passed on to MapToDto as null.
    /// </summary>
    public async Task<TestCaseLogDto> GetByIdAsync(Guid id, bool throwNotFound = true)
    {
        var entity = await GetQueryable().FirstOrDefaultAsync(c => c.Id == id, CancellationToken);
        if (entity == null && throwNotFound)
        {
            _logger.LogInformation("Entity {EntityName} not found for key: {Id}", nameof(TestCaseLogEntity), id);
            throw new CustomNotFoundException(ErrorMessageNotFound, new KeyValuePair<string, object>("id", id));
        }

        return MapToDto(entity);
    }

    /// <summary>
    /// The key lookup throws not found when no log matches; a log whose SynchronizationComplete was
    /// never set reads as false.
    /// </summary>
    public async Task<bool> GetORSyncStatusForTestCaseLogAsync(Guid testCaseId, Guid testExecutionId, string variationId)
    {
        var entity = await GetByIdsAsync(testCaseId, testExecutionId, variationId);
        return entity.SynchronizationComplete.GetValueOrDefault();
    }

    public async Task<TestCaseLogDto> CreateAsync(CreateTestCaseLog createTestCaseLog)
    {
        return MapToDto(await CreateEntityAsync(createTestCaseLog));
    }

    public async Task<TestCaseLogDto> CreateFromStudioAsync(CreateTestCaseLogFromStudio createTestCaseLogFromStudio)
    {
        return MapToDto(await CreateEntityAsync(createTestCaseLogFromStudio));
    }

    /// <summary>
    /// The execution is fetched for its RunId, which narrows the existence check to that run. When
    /// no log matches, the RunId is copied onto the create command. Otherwise the command is mapped
    /// to an update keyed by test case, execution and variation only, which also clears the log's
    /// override results.
    /// </summary>
    public async Task<TestCaseLogDto> CreateOrUpdateFromImportAsync(CreateTestCaseLogFromImport createTestCaseLogFromImport)
    {
        var testExecution = await _testExecutionService.GetByIdAsync(createTestCaseLogFromImport.TestExecutionId);

        var existingEntity = await GetByIdsAsync(createTestCaseLogFromImport.TestCaseId, createTestCaseLogFromImport.TestExecutionId, testExecution.RunId, createTestCaseLogFromImport.VariationId, false);

        if (existingEntity == null)
        {
            createTestCaseLogFromImport.RunId = testExecution.RunId;
            return await CreateFromImportAsync(createTestCaseLogFromImport);
        }

        var updateTestCaseLogFromImport = _mapper.Map<UpdateTestCaseLogFromImport>(createTestCaseLogFromImport);
        return await UpdateFromImportAsync(updateTestCaseLogFromImport);
    }

    public async Task<TestCaseLogDto> CreateFromImportAsync(CreateTestCaseLogFromImport createTestCaseLogFromImport)
    {
        return MapToDto(await CreateEntityAsync(createTestCaseLogFromImport));
    }

    public async Task<TestCaseLogDto> CreateFromProjectImportAsync(CreateTestCaseLogFromProjectImport createFromProjectImport)
    {
        return MapToDto(await CreateEntityAsync(createFromProjectImport));
    }

    /// <summary>
    /// Failures are logged and become a null result instead of an exception, so callers must check
    /// for null. A successful update also removes the log's override results.
    /// </summary>
    public async Task<TestCaseLogDto> UpdateFromImportAsync(UpdateTestCaseLogFromImport updateTestCaseLogFromImport)
    {
        try
        {
            var entity = await UpdateEntityAsync(updateTestCaseLogFromImport, new TestCaseLogKey(updateTestCaseLogFromImport.TestCaseId, updateTestCaseLogFromImport.TestExecutionId, updateTestCaseLogFromImport.VariationId));

            var testCaseLogToReturn = MapToDto(entity);
            await _overrideTestResultService.DeleteByTestCaseLogIdAsync(testCaseLogToReturn.Id);

            return testCaseLogToReturn;
        }
        catch (Exception e)
        {
            _logger.LogError("Error during UpdateTestCaseLogFromImport: {Exception}", e);
        }

        return null;
    }

    /// <summary>
    /// Sets ExecutionStart through OnBeforeUpdate and publishes TestCaseExecutionStarted through
    /// OnAfterUpdate, keyed by test case and execution without a variation. Step logs are created
    /// only on the first start; a later start finds the existing ones and returns the updated log
    /// without touching them.
    /// </summary>
    public async Task<TestCaseLogDto> StartAsync(StartTestCaseExecution startTestCaseExecution)
    {
        // update the test case log
        var updatedEntity = await UpdateEntityAsync(
           startTestCaseExecution, new TestCaseLogKey(startTestCaseExecution.TestCaseId, startTestCaseExecution.TestExecutionId));

        var alreadyCreatedTestStepLogs = await _testStepLogService.GetByTestCaseLogId(updatedEntity.Id);

        // if any step logs already exist, NO need to create them again
        if (!alreadyCreatedTestStepLogs.Any())
        {
            // fetch the test case steps for the test case which belongs to this log
            var testSteps = await _testStepService.GetByTestCaseIdAsync(startTestCaseExecution.TestCaseId);

            // setup the step logs entities that we want to batch create
            using var uow = CreateTransactionUow();
            // All step logs for this log are collected first and created in one call before the
            // unit of work completes.
            var testStepLogCommands = new List<CreateTestStepLog>();
            if (testSteps?.Any() == true)
            {
                foreach (var testStep in testSteps)
                {
                    var createTestStepLogCommand = _mapper.Map<CreateTestStepLog>(testStep);
                    // The mapper output is overwritten with the link fields, so each step log
                    // points at this step, this log and the log's tenant.
                    createTestStepLogCommand.TestStepId = testStep.Id;
                    createTestStepLogCommand.TestCaseLogId = updatedEntity.Id;
                    createTestStepLogCommand.TenantId = updatedEntity.TenantId;
                    testStepLogCommands.Add(createTestStepLogCommand);
                }
            }
            else
            {
                // if no test steps found for the test case, or the test case is missing
                // fetch the test case details anyway just to map to a test step log
                // so that the ui can at least get data to display
                // the step is derived from the description of the test case
                var testCase = await _testCaseService.GetByIdAsync(startTestCaseExecution.TestCaseId);
                // The fallback step log carries no TestStepId; its only content is the test case
                // description.
                var createTestStepLogCommand = new CreateTestStepLog
                {
                    TestCaseLogId = updatedEntity.Id,
                    Description = testCase.Description,
                    TenantId = updatedEntity.TenantId,
                };
                testStepLogCommands.Add(createTestStepLogCommand);
            }

            // actually create the step logs
            await _testStepLogService.CreateAsync(testStepLogCommands);

            await uow.CompleteAsync(CancellationToken);
        }

        return _mapper.Map<TestCaseLogDto>(updatedEntity);
    }

    /// <summary>
    /// Stamps ExecutionEnd and ExecutedBy through OnBeforeUpdate, then deletes the log's override
    /// results so no earlier override stays attached to the new result.
    /// </summary>
    public async Task<TestCaseLogDto> FinishAsync(FinishTestCaseExecution finishTestCaseExecution)
    {
        // update the log first
        var updatedEntity = await UpdateEntityAsync(finishTestCaseExecution, new TestCaseLogKey(finishTestCaseExecution.TestCaseId, finishTestCaseExecution.TestExecutionId));
        await _overrideTestResultService.DeleteByTestCaseLogIdAsync(updatedEntity.Id);

        // then update the step logs
        using var uow = CreateTransactionUow();
        var updateTestStepLogs = new List<UpdateTestStepLog>();
        // Each incoming step log is mapped to an update command, and all of them are applied in
        // one batch call.
        foreach (var testStepLog in finishTestCaseExecution.TestStepLogs)
        {
            updateTestStepLogs.Add(_mapper.Map<UpdateTestStepLog>(testStepLog));
        }
        await _testStepLogService.UpdateAsync(updateTestStepLogs);

        // finally return the updated log
        await uow.CompleteAsync(CancellationToken);

        // The entity returned is the one updated before the step logs, so the DTO reflects the log
        // row only.
        return _mapper.Map<TestCaseLogDto>(updatedEntity);
    }

    /// <summary>
    /// A null defectId clears the link; OnBeforeUpdate copies the value onto the entity for this
    /// command type.
    /// </summary>
    public Task SetDefectIdAsync(Guid testCaseId, Guid testExecutionId, string variationId, Guid? defectId)
    {
        var setDefectIdCmd = new SetTestCaseLogFromDefect { DefectId = defectId };
        return UpdateEntityAsync(
            setDefectIdCmd, new TestCaseLogKey(testCaseId, testExecutionId, variationId));
    }

    /// <summary>
    /// Besides clearing DefectId, OnAfterUpdate deletes the defect itself and publishes
    /// TestCaseLogFromDefectUnlinked.
    /// </summary>
    public Task UnlinkFromDefectAsync(UnlinkTestCaseLogFromDefect unlinkTestCaseLogFromDefect)
    {
        return UpdateEntityAsync(unlinkTestCaseLogFromDefect, new TestCaseLogKey(unlinkTestCaseLogFromDefect.TestCaseId, unlinkTestCaseLogFromDefect.TestExecutionId, unlinkTestCaseLogFromDefect.VariationId));
    }

    /// <summary>
    /// Bypasses UpdateEntityAsync, so no hooks run, no defect delete is attempted and no event is
    /// published; every log linked to the defect is cleared in one pass.
    /// </summary>
    public async Task UnlinkFromDeletedDefectAsync(UnlinkTestCaseLogFromDeletedDefect unlinkTestCaseLogFromDeletedDefect)
    {
        using var uow = CreateTransactionUow();
        _logger.LogInformation("UnlinkFromDeletedDefect {unlinkTestCaseLogFromDeletedDefect}", unlinkTestCaseLogFromDeletedDefect);
        var linkedtestCaseLogEntities = await FetchByDefectIdAsync(unlinkTestCaseLogFromDeletedDefect.DefectId);
        foreach (var tcl in linkedtestCaseLogEntities)
        {
            tcl.DefectId = null;
        }
        // Only CompleteAsync follows the edits, unlike the bulk methods below, which also call
        // SaveChangesAsync.
        await uow.CompleteAsync(CancellationToken);
    }

    /// <summary>
    /// Returns the first log linked to the defect even when several are; with none, the mapper
    /// receives null.
    /// </summary>
    public async Task<TestCaseLogDto> GetByDefectIdAsync(Guid defectId)
    {
        var entity = await GetQueryable().FirstOrDefaultAsync(tcl => tcl.DefectId == defectId, CancellationToken);
        return _mapper.Map<TestCaseLogDto>(entity);
    }

    public async Task<IEnumerable<TestCaseLogDto>> GetAllByExecutionIdAsync(Guid testExecutionId)
    {
        var logs = await GetQueryable().Where(log => log.TestExecutionId == testExecutionId)
            .ToListAsync(CancellationToken);
        return _mapper.Map<IEnumerable<TestCaseLogDto>>(logs);
    }

    /// <summary>
    /// testCaseIds becomes a Contains filter, so an empty list returns no logs.
    /// </summary>
    public async Task<IEnumerable<TestCaseLogDto>> GetAllByExecutionIdForTestCasesAsync(Guid testExecutionId, IEnumerable<Guid> testCaseIds)
    {
        var logs = await GetQueryable().Where(log => log.TestExecutionId == testExecutionId && testCaseIds.Contains(log.TestCaseId)).ToListAsync(CancellationToken);

        return _mapper.Map<IEnumerable<TestCaseLogDto>>(logs);
    }

    /// <summary>
    /// Fetches the logs and loads them into a set that uses _logVariationComparer, then removes
    /// every log the comparer judges equal to an excluded DTO. Fetched logs that the comparer
    /// treats as equal also collapse to one, and the returned set has no defined order.
    /// </summary>
    public async Task<IEnumerable<TestCaseLogDto>> GetAllByExecutionIdForTestCasesAsync(Guid testExecutionId, IEnumerable<Guid> testCaseIds, IEnumerable<TestCaseLogDto> testCaseIdVariationIdCombosToExclude)
    {
        var logs = await GetAllByExecutionIdForTestCasesAsync(testExecutionId, testCaseIds);
        var logsHash = new HashSet<TestCaseLogDto>(logs, _logVariationComparer);
        logsHash.ExceptWith(testCaseIdVariationIdCombosToExclude);
        return logsHash;
    }

    /// <summary>
    /// Logs with no AutomationId are filtered out explicitly, so only logs linked to one of the
    /// given automations match. The query runs inside Retry.IfThrowsAsync, and logs is read only
    /// after it returns.
    /// </summary>
    public async Task<IEnumerable<TestCaseLogDto>> GetAllByExecutionIdForAutomationsAsync(Guid testExecutionId, IEnumerable<Guid> automationIds)
    {
        IEnumerable<TestCaseLogEntity> logs = null;

        await Retry.IfThrowsAsync(async () =>
        {
            logs = await GetQueryable()
            .Where(log => log.TestExecutionId == testExecutionId && log.AutomationId != null && automationIds.Contains(log.AutomationId.Value))
            .ToListAsync(CancellationToken);

        }, _serviceUtilities.Logger, ShouldRetry);

        return _mapper.Map<IEnumerable<TestCaseLogDto>>(logs);
    }

    /// <summary>
    /// Filters, search and sort come from FetchTestCaseLogsAndApplyFilters; paging uses Top and
    /// Skip from the same request.
    /// </summary>
    public async Task<PagingModel<TestCaseLogWithTestCaseDto>> GetByExecutionIdAsync(Guid testExecutionId, TestCaseLogsRequestModel testCaseLogsRequestModel)
    {
        var testCaseLogs = FetchTestCaseLogsAndApplyFilters(testExecutionId, testCaseLogsRequestModel);
        return await PagingModel<TestCaseLogWithTestCaseDto>.PagingSkipTakeAsync(_mapper, testCaseLogs, testCaseLogsRequestModel.Top, testCaseLogsRequestModel.Skip, CancellationToken);
    }

    /// <summary>
    /// Builds a workbook by reading the filtered logs page by page. Skip and Top on the caller's
    /// request model are overwritten, so afterwards the model is left set to the last page read.
    /// </summary>
    public async Task<CustomFileDto> GetExportableFileByExecutionIdAsync(Guid testExecutionId, TestCaseLogsRequestModel testCaseLogsRequestModel, string frontEndUrl, string projectKey)
    {
        int perPageLength = _applicationConfiguration.MaxDownloadExcelObjectPerPage;
        var testCaseLogDataTable = new DataTable(nameof(ObjectType.TestCaseExecution));

        // Rows are added by position, so this column order must match the value order in Rows.Add
        // below.
        testCaseLogDataTable.Columns.AddRange(new DataColumn[]
        {
            new ("ObjKey"),
            new ("TestCase"),
            new ("TestExecutionName"),
            new ("TestExecutionId"),
            new ("ExecutionFinished"),
            new ("Duration"),
            new ("ExecutedBy"),
            new ("Result"),
            new ("TestCaseId"),
            new ("variationId"),
        });

        int currentPage = 0;
        while (true)
        {
            currentPage++;
            // Example with a page size of 100 and 250 logs: pages 1 to 3 skip 0, 100 and 200, and
            // the third page returns 50 rows, which ends the loop.
            testCaseLogsRequestModel.Skip = (currentPage - 1) * perPageLength;
            testCaseLogsRequestModel.Top = perPageLength;
            var testCaseLogsList = await GetExportableByExecutionIdAsync(testExecutionId, testCaseLogsRequestModel);

            foreach (var item in testCaseLogsList)
            {
                // ObjKey gets the variation appended in brackets when one is set, so key TC-5 with
                // variation a becomes TC-5 (a). Duration is End minus Start printed as a TimeSpan,
                // or an empty string when either is missing, because a null TimeSpan? prints as
                // empty.
                testCaseLogDataTable.Rows.Add(item.TestCaseObjKey + (string.IsNullOrWhiteSpace(item.VariationId) ? string.Empty : " (" + item.VariationId + ")"),
                                              item.TestCaseName,
                                              item.TestExecutionName,
                                              item.TestExecutionId,
                                              item.ExecutionEnd is not null ? item.ExecutionEnd.ToString() : null,
                                              (item.ExecutionEnd is not null && item.ExecutionStart is not null ? item.ExecutionEnd - item.ExecutionStart : null).ToString(),
                                              item.ExecutedBy,
                                              item.Result,
                                              item.TestCaseId,
                                              item.VariationId);
            }

            // A short page means the end was reached; when the total is an exact multiple of the
            // page size, one extra empty page is fetched before stopping.
            if (testCaseLogsList.Count < perPageLength)
            {
                break;
            }
        }

        return DataExportHelper.CreateNativeExcelWorkBook(ObjectType.TestCaseExecution, frontEndUrl, projectKey, testCaseLogDataTable);
    }

    /// <summary>
    /// Loads each log with its execution; sorting and the result filter are each skipped when the
    /// request leaves them unset.
    /// </summary>
    public async Task<PagingModel<TestCaseLogWithTestExecutionDto>> GetByTestCaseIdAsync(Guid testCaseId, TestCaseLogsRequestModel req)
    {
        var testCaseLogs = GetQueryable().Include(tcl => tcl.TestExecution).Where(tcl => tcl.TestCaseId == testCaseId);

        if (!string.IsNullOrEmpty(req.OrderBy))
        {
            testCaseLogs = testCaseLogs.Sort(req.OrderBy);
        }

        if (req.Results?.Length > 0)
            testCaseLogs = testCaseLogs.Where(testCaseLog => req.Results.Contains(testCaseLog.Result));

        return await PagingModel<TestCaseLogWithTestExecutionDto>.PagingSkipTakeAsync(_mapper, testCaseLogs, req.Top, req.Skip, CancellationToken);
    }

    /// <summary>
    /// Composite-key lookup by test case, execution and variation, with a null variation treated as
    /// empty.
    /// </summary>
    public async Task<TestCaseLogDto> GetTestCaseLogByAllIds(Guid testCaseId, Guid testExecutionId, string variationId, bool throwNotFound = true)
    {
        var entity = await GetByIdsAsync(testCaseId, testExecutionId, variationId, throwNotFound);
        return _mapper.Map<TestCaseLogDto>(entity);
    }

    /// <summary>
    /// Returns, for each requested test case, the log with the latest ExecutionEnd; test cases
    /// whose logs have never finished are absent from the result.
    /// </summary>
    public async Task<IEnumerable<TestCaseLogDto>> GetLatestByTestCaseIdsAsync(List<Guid> testCaseIds, bool skipLimitCheck = false)
    {
        // Duplicates collapse before the limit check, so [A, A, B] counts as two against
        // MaxObjectCountPerRequest.
        var testCaseIdsMap = testCaseIds.ToHashSet();

        // When skipLimitCheck is true, the number of ids is not limited.
        if (!skipLimitCheck && testCaseIdsMap.Count > _applicationConfiguration.MaxObjectCountPerRequest)
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.InvalidOperation,
                   string.Format(CultureInfo.InvariantCulture, UiPath.TestManagementHub.Common.Validators.ErrorCodes.Validation_Per_Request_Max_TestCase_Count_Exceeded,
                                    _applicationConfiguration.MaxObjectCountPerRequest));
        }

        // Every finished log of the requested test cases is loaded into memory before grouping.
        var entities = await GetQueryable()
                                    .Where(log => log.ExecutionEnd.HasValue && testCaseIdsMap.Contains(log.TestCaseId))
                                    .ToListAsync();

        // Since PostgreSQL doesn't support groupby queries, we are fetching
        // entities that have an execution end and then group them by 'testcaseId'
        // then we are taking the first entity of each group after ordering by 'executionend'. So basically
        // this is simulating the funtion of the group by query available in the SQLServer.(we are grouping by 'testcaseId')
        // github issue: https://github.com/npgsql/efcore.pg/issues/1246

        entities = entities.GroupBy(log => log.TestCaseId)
                        .Select(log => log.FirstOrDefault(w => w.ExecutionEnd == log.Max(m => m.ExecutionEnd)))
                        .ToList();

        // Example: logs of test case A ending at 10:00 and 11:00 reduce to the 11:00 one; if two
        // logs share the latest time, the first one in the loaded list is kept.
        return _mapper.Map<IEnumerable<TestCaseLogDto>>(entities);
    }

    /// <summary>
    /// Two lookups: the log by Id, then its execution, whose ProjectId is returned; a missing log
    /// throws not found from GetByIdAsync.
    /// </summary>
    public async Task<Guid> GetProjectIdAsync(Guid testCaseLogId)
    {
        var testCaseLogDto = await GetByIdAsync(testCaseLogId);
        var testExecutionDto = await _testExecutionService.GetByIdAsync(testCaseLogDto.TestExecutionId);
        return testExecutionDto.ProjectId;
    }

    /// <summary>
    /// Sets SynchronizationComplete through OnBeforeUpdate, which is the flag
    /// GetORSyncStatusForTestCaseLogAsync reads. Errors are logged and return null, as in
    /// UpdateFromImportAsync.
    /// </summary>
    public async Task<TestCaseLogDto> MarkSyncCompleteAsync(MarkTestCaseLogAsSyncCompleted markTestCaseLogAsSyncCompleted)
    {
        try
        {
            // update the log first
            var updatedEntity = await UpdateEntityAsync(
                          markTestCaseLogAsSyncCompleted, new TestCaseLogKey(markTestCaseLogAsSyncCompleted.TestCaseId,
                          markTestCaseLogAsSyncCompleted.TestExecutionId, markTestCaseLogAsSyncCompleted.VariationId));

            return MapToDto(updatedEntity);
        }
        catch (Exception e)
        {
            _logger.LogError("Error during MarkTestCaseLogAsSyncCompleted: {Exception}", e);
        }

        return null;
    }

    /// <summary>
    /// The inner join with test cases drops logs whose test case row no longer exists; only log
    /// columns are selected.
    /// </summary>
    public async Task<IEnumerable<TestCaseLogDto>> GetTestCaseLogsWithTestCase(Guid testExecutionId)
    {
        IEnumerable<TestCaseLogEntity> entities = null;

        await Retry.IfThrowsAsync(async () =>
        {
            entities = await (from tcl in GetQueryable<TestCaseLogEntity>()
                              join tc in GetQueryable<TestCaseEntity>() on tcl.TestCaseId equals tc.Id
                              where tcl.TestExecutionId == testExecutionId
                              select tcl).ToListAsync(CancellationToken);
        }, _serviceUtilities.Logger, ShouldRetry);

        return _mapper.Map<IEnumerable<TestCaseLogDto>>(entities);
    }

    public async Task<IEnumerable<TestCaseLogDto>> GetTestCaseLogsWithTestCase(Guid testExecutionId, IEnumerable<Guid> testCaseLogIds)
    {
        // An empty id list means the whole execution, not no logs.
        if (!testCaseLogIds.Any())
        {
            return await GetTestCaseLogsWithTestCase(testExecutionId);
        }

        IEnumerable<TestCaseLogEntity> entities = null;

        await Retry.IfThrowsAsync(async () =>
        {
            entities = await (from tcl in GetQueryable<TestCaseLogEntity>()
                              join tc in GetQueryable<TestCaseEntity>() on tcl.TestCaseId equals tc.Id
                              where tcl.TestExecutionId == testExecutionId && testCaseLogIds.Contains(tcl.Id)
                              select tcl).ToListAsync(CancellationToken);
        }, _serviceUtilities.Logger, ShouldRetry);

        return _mapper.Map<IEnumerable<TestCaseLogDto>>(entities);
    }

    /// <summary>
    /// Ids that match no log are simply absent from the result.
    /// </summary>
    public async Task<IEnumerable<TestCaseLogDto>> GetAllByIdsAsync(IEnumerable<Guid> testCaseLogIds)
    {
        IEnumerable<TestCaseLogEntity> entities = null;

        await Retry.IfThrowsAsync(async () =>
        {
            entities = await GetQueryable()
           .Where(tcl => testCaseLogIds.Contains(tcl.Id)).ToListAsync(CancellationToken);
        }, _serviceUtilities.Logger, ShouldRetry);

        return _mapper.Map<IEnumerable<TestCaseLogDto>>(entities);
    }

    /// <summary>
    /// Marks the logs deleted instead of removing the rows, then by default enqueues a background
    /// cleanup for the same ids. The read and save are repeated on a concurrency conflict, so each
    /// attempt reloads the rows before flagging them.
    /// </summary>
    public async Task BulkSoftDeleteAsync(IEnumerable<Guid> testCaseLogIds, bool triggerCleanUp = true)
    {
        await Retry.IfThrowsAsync(async () =>
        {
            var testCaseLogs = await GetQueryable()
            .Where(tcl => testCaseLogIds.Contains(tcl.Id)).ToArrayAsync(CancellationToken);

            if (!testCaseLogs.Any())
            {
                // This return leaves only the retried lambda; the cleanup below still runs with
                // the ids passed in.
                return;
            }

            foreach (var testCaseLog in testCaseLogs)
            {
                testCaseLog.IsDeleted = true;
            }

            using var uow = CreateTransactionUow();

            // UpdateRange marks every column of these rows as modified, not only IsDeleted.
            GetDbContext().UpdateRange(testCaseLogs);
            await GetDbContext().SaveChangesAsync(CancellationToken);

            await uow.CompleteAsync(CancellationToken);
        }, _serviceUtilities.Logger, ex => ex is DbUpdateConcurrencyException || ShouldRetry(ex));

        if (triggerCleanUp)
        {
            await TriggerTestCaseLogsCleanUpAsync(testCaseLogIds);
        }
    }

    /// <summary>
    /// Hard delete: override results for the logs are removed first, then the log rows. Both steps
    /// sit inside the retried block, so a retry repeats the override deletion too.
    /// </summary>
    public async Task BulkDeleteAsync(IEnumerable<Guid> testCaseLogIds)
    {
        await Retry.IfThrowsAsync(async () =>
        {
            await _overrideTestResultService.BulkDeleteByTestCaseLogIdsAsync(testCaseLogIds);

            var testCaseLogs = await GetQueryable()
            .Where(tcl => testCaseLogIds.Contains(tcl.Id)).ToArrayAsync();

            using var uow = CreateTransactionUow();

            GetDbContext().RemoveRange(testCaseLogs);
            GetDbContext().SaveChanges();

            await uow.CompleteAsync(CancellationToken);

        }, _serviceUtilities.Logger, ShouldRetry);
    }

    /// <summary>
    /// Sorting is optional; without OrderBy, the page order is whatever the database returns.
    /// </summary>
    public async Task<PagingModel<TestCaseLogDto>> GetAllByProjectIdAsync(Guid projectId, PagingSortingRequestModel requestModel)
    {
        var logs = GetQueryable().Where(log => log.ProjectId == projectId);

        if (!string.IsNullOrWhiteSpace(requestModel.OrderBy))
        {
            logs = logs.Sort(requestModel.OrderBy);
        }

        return await PagingModel<TestCaseLogDto>.PagingSkipTakeAsync(_mapper, logs, requestModel.Top, requestModel.Skip);
    }

    /// <summary>
    /// Writes new ExecutionOrder values for the logs of one execution. Ids in the map that belong
    /// to another execution or match no log are ignored, and a concurrency conflict reruns the read
    /// and the write.
    /// </summary>
    public async Task UpdateExecutionOrderAsync(Guid testExecutionId, Dictionary<Guid, int> testCaseLogIdAndOrderMap)
    {
        await Retry.IfThrowsAsync(async () =>
        {
            var testCaseLogIds = testCaseLogIdAndOrderMap.Keys;
            var testCaseLogs = await GetQueryable()
                                    .Where(tcl => tcl.TestExecutionId == testExecutionId && testCaseLogIds.Contains(tcl.Id))
                                    .ToArrayAsync(CancellationToken);

            if (!testCaseLogs.Any())
            {
                return;
            }

            foreach (var testCaseLog in testCaseLogs)
            {
                // The indexer cannot miss, because the query returned only logs whose Id is a key
                // of the map.
                testCaseLog.ExecutionOrder = testCaseLogIdAndOrderMap[testCaseLog.Id];
            }

            using var uow = CreateTransactionUow();

            GetDbContext().UpdateRange(testCaseLogs);
            await GetDbContext().SaveChangesAsync(CancellationToken);

            await uow.CompleteAsync(CancellationToken);
        }, _serviceUtilities.Logger, ex => ex is DbUpdateConcurrencyException || ShouldRetry(ex));
    }

    /// <summary>
    /// Returns the execution's logs ordered by ExecutionOrder, with key and name taken from the
    /// test case; the inner join leaves out logs whose test case is gone.
    /// </summary>
    public async Task<IEnumerable<TestCaseLogForOrderingDto>> GetTestCaseLogsForReOrdering(Guid testExecutionId)
    {
        IEnumerable<TestCaseLogForOrderingDto> testCaseLogsForOrderingDto = null;

        await Retry.IfThrowsAsync(async () =>
        {
            testCaseLogsForOrderingDto = await GetQueryable()
            .Join(GetQueryable<TestCaseEntity>(), tcl => tcl.TestCaseId, tc => tc.Id, (tcl, tc) => new { tcl, tc })
            .Where(joined => joined.tcl.TestExecutionId == testExecutionId)
            .OrderBy(joined => joined.tcl.ExecutionOrder)
            .Select(joined => new TestCaseLogForOrderingDto()
            {
                Id = joined.tcl.Id,
                ObjKey = joined.tc.ObjKey,
                TestCaseName = joined.tc.Name,
                TestCaseVersion = joined.tcl.TestCaseVersion,
                TestExecutionId = joined.tcl.TestExecutionId,
                TestCaseId = joined.tcl.TestCaseId,
                ExecutionOrder = joined.tcl.ExecutionOrder

            })
            .ToListAsync(CancellationToken);

        }, _serviceUtilities.Logger, ShouldRetry);


        return testCaseLogsForOrderingDto;
    }

    /// <summary>
    /// The order matters. First the request is validated. Then the log's Result is set to the
    /// override value through UpdateEntityAsync, which publishes TestExecutionResultOverriden when
    /// the execution is finished. Only after that is the override record stored with the current
    /// time and user.
    /// </summary>
    public async Task<TestCaseLogResultOverrideDto> CreateOverrideResultForTestCaseLogAsync(CreateTestResultOverride createTestResultOverride)
    {
        await ValidateTestResultOverrideRequest(createTestResultOverride);
        var command = new UpdateTestCaseLogResult()
        {
            Id = createTestResultOverride.TestCaseLogId,
            Result = createTestResultOverride.CurrentResult
        }.UseCommandContext(_serviceUtilities.OperationContextAccessor);
        await UpdateOverrideResultInTestCaseLogAsync(command);

        createTestResultOverride.Updated = DateTime.UtcNow;
        // With no user in the operation context, UpdatedBy falls back to the default value of its
        // type.
        createTestResultOverride.UpdatedBy = _operationContextAccessor.OperationContext?.UserContext?.UserId ?? default;
        return await _overrideTestResultService.CreateAsync(createTestResultOverride);
    }

    /// <summary>
    /// Same sequence as creation, but Updated and UpdatedBy are not set here.
    /// </summary>
    public async Task<TestCaseLogResultOverrideDto> UpdateOverrideResultForTestCaseLogAsync(UpdateTestResultOverride updateTestResultOverride)
    {
        await ValidateTestResultOverrideRequest(updateTestResultOverride);
        var command = new UpdateTestCaseLogResult()
        {
            Id = updateTestResultOverride.TestCaseLogId,
            Result = updateTestResultOverride.CurrentResult
        }.UseCommandContext(_serviceUtilities.OperationContextAccessor);
        await UpdateOverrideResultInTestCaseLogAsync(command);

        return await _overrideTestResultService.UpdateAsync(updateTestResultOverride);
    }

    /// <summary>
    /// Reverses an override: the override record is deleted first, then the log's Result is reset
    /// to its OriginalResult, which again raises the finished-execution event in OnAfterUpdate.
    /// </summary>
    public async Task DeleteOverrideResultAndUpdateTestCaseLogAsync(Guid testCaseLogId, Guid testCaseLogResultOverrideId)
    {
        var deleteTestResultOverride = new DeleteTestResultOverride()
        {
            Id = testCaseLogResultOverrideId
        }.UseCommandContext(_operationContextAccessor);

        await _overrideTestResultService.DeleteAsync(deleteTestResultOverride);

        var testCaseLogDto = await GetByIdAsync(testCaseLogId);

        var command = new UpdateTestCaseLogResult()
        {
            Id = testCaseLogDto.Id,
            Result = testCaseLogDto.OriginalResult
        }.UseCommandContext(_serviceUtilities.OperationContextAccessor);

        await UpdateOverrideResultInTestCaseLogAsync(command);
    }

    /// <summary>
    /// Any failure from the log lookup, not only not found, is logged and rethrown as not found, so
    /// the override service is called only for an existing log.
    /// </summary>
    public async Task<TestCaseLogResultOverrideDto> GetOverrideResultByTestCaseLogIdAsync(Guid testCaseLogId)
    {
        try
        {
            await GetByIdAsync(testCaseLogId);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Entity {TestCaseLogEntityName} corresponding to the override result not found: {TestCaseLogId}",
                nameof(TestCaseLogEntity), testCaseLogId);
            throw new CustomNotFoundException(ErrorMessageNotFound, new KeyValuePair<string, object>("id", testCaseLogId));
        }

        return await _overrideTestResultService.GetByTestCaseLogIdAsync(testCaseLogId);
    }

    /// <summary>
    /// Each key object builds its own filter, so every key shape used in this class resolves
    /// through this one method: Id only, two fields, three fields or four.
    /// </summary>
    protected override Expression<Func<TestCaseLogEntity, bool>> GetEntityIdPredicate(TestCaseLogKey id)
    {
        return id.GetLogicPredicate();
    }

    /// <summary>
    /// Runs on every create path. HasError is reset unless the log comes from Studio. A null
    /// VariationId becomes empty, matching the key lookups that turn null into empty. Plain
    /// CreateTestCaseLog commands start with None as both Result and OriginalResult.
    /// </summary>
    protected override Task OnBeforeCreate(TestCaseLogEntity entity, ICommand command)
    {
        if (command is not CreateTestCaseLogFromStudio)
        {
            entity.HasError = false;
        }

        entity.VariationId ??= string.Empty;

        if (command is CreateTestCaseLog)
        {
            entity.Result = Result.None;
            entity.OriginalResult = Result.None;
        }

        entity.Updated = DateTime.UtcNow;

        return base.OnBeforeCreate(entity, command);
    }

    /// <summary>
    /// Every created log publishes TestCaseLogCreated with the command's correlation id.
    /// </summary>
    protected override async Task OnAfterCreate(TestCaseLogEntity entity, ICommand command)
    {
        await PublishFromAsync<TestCaseLogCreated>(entity, (e) => e.CorrelationId = command.CorrelationId);
    }

    /// <summary>
    /// Sets fields by command type before the base update; commands with no case here only get
    /// Updated refreshed. ExecutedBy becomes null when the operation context has no user.
    /// </summary>
    protected override Task OnBeforeUpdate(TestCaseLogEntity entity, ICommand command)
    {
        switch (command)
        {
            case StartTestCaseExecution:
                entity.ExecutionStart = DateTime.UtcNow;
                break;
            case FinishTestCaseExecution:
                entity.ExecutionEnd = DateTime.UtcNow;
                entity.ExecutedBy = _operationContextAccessor.OperationContext?.UserContext?.UserName;
                break;
            case SetTestCaseLogFromDefect setTestCaseLogFromDefect:
                entity.DefectId = setTestCaseLogFromDefect.DefectId;
                break;
            case UnlinkTestCaseLogFromDefect or UnlinkTestCaseLogFromDeletedDefect:
                entity.DefectId = null;
                break;
            case MarkTestCaseLogAsSyncCompleted:
                entity.SynchronizationComplete = true;
                break;
        }

        entity.Updated = DateTime.UtcNow;
        return base.OnBeforeUpdate(entity, command);
    }

    /// <summary>
    /// Picks the event by command type. Commands with no case here, such as
    /// SetTestCaseLogFromDefect and MarkTestCaseLogAsSyncCompleted, fall through to the base
    /// handler.
    /// </summary>
    protected override async Task OnAfterUpdate(TestCaseLogEntity entity, ICommand command)
    {
        switch (command)
        {
            case StartTestCaseExecution:
                await PublishFromAsync<TestCaseExecutionStarted>(command);
                break;
            case FinishTestCaseExecution:
                await PublishFromAsync<TestCaseExecutionFinished>(command);
                break;
            case UpdateTestCaseLogFromImport:
                await PublishFromAsync<TestCaseLogUpdated>(entity, e => e.CorrelationId = command.CorrelationId);
                break;
            case UnlinkTestCaseLogFromDefect unlinkTestCaseLogFromDefect:
                // The defect named on the unlink command is deleted after the log stops pointing
                // at it.
                var deleteDefectCmd = new DeleteDefect()
                {
                    Id = unlinkTestCaseLogFromDefect.DefectId
                }.UseCommandContext(_operationContextAccessor);
                await _defectService.DeleteAsync(deleteDefectCmd);
                await PublishFromAsync<TestCaseLogFromDefectUnlinked>(command, e => e.CorrelationId = command.CorrelationId);
                break;
            case UpdateTestCaseLogResult:
                // get the test execution entity
                var testExecution = await _testExecutionService.GetByIdAsync(entity.TestExecutionId);

                // proceed only if the test execution state is complete
                if (testExecution.Status != TestExecutionStatus.Finished)
                    break;

                // Once the execution is finished, every log of the execution is read again, so the
                // event carries the full set of results, including the one just changed.
                var testCaseLogDtos = await GetAllByExecutionIdAsync(entity.TestExecutionId);
                // ProjectTo runs the mapping over an in-memory list here, not a database query.
                var results = _mapper.ProjectTo<TestCaseResultDto>(testCaseLogDtos.AsQueryable());
                var testExecutionResultOverriden = new TestExecutionResultOverriden
                {
                    CorrelationId = command.CorrelationId,
                    Id = entity.TestExecutionId,
                    ProjectId = entity.ProjectId,
                    TestCaseResults = results
                };
                await PublishFromAsync<TestExecutionResultOverriden>(testExecutionResultOverriden);
                break;
            default:
                await base.OnAfterUpdate(entity, command);
                break;
        }
    }

    /// <summary>
    /// Rejects an override equal to the log's OriginalResult; when the log does not exist, no check
    /// is made here.
    /// </summary>
    private async Task ValidateTestResultOverrideRequest(CreateTestResultOverride createTestResultOverride)
    {
        var testCaseLogDto = await GetByIdAsync(createTestResultOverride.TestCaseLogId, false);

        if (testCaseLogDto != null && testCaseLogDto.OriginalResult == createTestResultOverride.CurrentResult)
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.InvalidOperation,
                string.Format(CultureInfo.InvariantCulture, UiPath.TestManagementHub.Common.Validators.ErrorCodes.Override_Result_Same_As_Result));
        }
    }

    /// <summary>
    /// Keyed by the log Id alone; OnAfterUpdate raises the resulting event.
    /// </summary>
    private async Task UpdateOverrideResultInTestCaseLogAsync(UpdateTestCaseLogResult updateTestCaseLogResult)
    {
        await UpdateEntityAsync(updateTestCaseLogResult, new TestCaseLogKey(updateTestCaseLogResult.Id));
    }

    private async Task<IEnumerable<TestCaseLogEntity>> FetchByDefectIdAsync(Guid defectId)
    {
        return await GetQueryable().Where(tcl => tcl.DefectId == defectId).ToListAsync(CancellationToken);
    }

    /// <summary>
    /// A null variation becomes an empty string, because OnBeforeCreate stores an empty VariationId
    /// instead of null.
    /// </summary>
    private Task<TestCaseLogEntity> GetByIdsAsync(Guid testCaseId, Guid testExecutionId, string variationId = "", bool throwNotFound = true)
    {
        variationId ??= string.Empty;
        return FindEntityByIdAsync(new TestCaseLogKey(testCaseId, testExecutionId, variationId), throwNotFound);
    }

    /// <summary>
    /// Run-aware variant used by import, so a log from another run of the same execution does not
    /// count as existing.
    /// </summary>
    private Task<TestCaseLogEntity> GetByIdsAsync(Guid testCaseId, Guid testExecutionId, int runId, string variationId = "", bool throwNotFound = true)
    {
        variationId ??= string.Empty;
        return FindEntityByIdAsync(new TestCaseLogKey(testCaseId: testCaseId, testExecutionId: testExecutionId, runId: runId, variationId: variationId), throwNotFound);
    }

    /// <summary>
    /// Applies the same filters as the paged view, then Skip and Take directly, and maps the rows
    /// to the flat export DTO.
    /// </summary>
    private async Task<List<TestCaseLogWithTestCaseExportDto>> GetExportableByExecutionIdAsync(Guid testExecutionId, TestCaseLogsRequestModel testCaseLogsRequestModel)
    {
        var testCaseLogs = FetchTestCaseLogsAndApplyFilters(testExecutionId, testCaseLogsRequestModel);
        var testCaseLogsList = await testCaseLogs.Skip(testCaseLogsRequestModel.Skip)
                                                 .Take(testCaseLogsRequestModel.Top)
                                                 .ToListAsync(CancellationToken);

        var testCaseLogsListExportDtoList = _mapper.Map<List<TestCaseLogWithTestCaseExportDto>>(testCaseLogsList);

        return testCaseLogsListExportDtoList;
    }

    /// <summary>
    /// HasTestCase picks the base query: an inner join that keeps only logs whose test case exists,
    /// or a query that keeps all logs and loads the test case where one exists. Filters are then
    /// added in turn, and sorting comes last.
    /// </summary>
    private IQueryable<TestCaseLogEntity> FetchTestCaseLogsAndApplyFilters(Guid testExecutionId, TestCaseLogsRequestModel testCaseLogsRequestModel)
    {
        var testCaseLogs = testCaseLogsRequestModel.HasTestCase
                         ? FetchTestCaseLogsHavingTestCases(testExecutionId, testCaseLogsRequestModel)
                         : FetchTestCaseLogs(testExecutionId, testCaseLogsRequestModel);

        if (testCaseLogsRequestModel.OnlyFailed)
        {
            testCaseLogs = testCaseLogs.Where(p => p.Result == Result.Failed);
        }

        if (!string.IsNullOrWhiteSpace(testCaseLogsRequestModel.Search))
        {
            // Search is a case-insensitive prefix match on the test case key or name, so logs
            // without a test case never match.
            testCaseLogs = testCaseLogs.Where(tcl => tcl.TestCase != null &&
                (tcl.TestCase.ObjKey.ToLower().StartsWith(testCaseLogsRequestModel.Search.ToLower()) ||
                tcl.TestCase.Name.ToLower().StartsWith(testCaseLogsRequestModel.Search.ToLower())));
        }

        if (testCaseLogsRequestModel.Results?.Length > 0)
        {
            testCaseLogs = testCaseLogs.Where(tcl => testCaseLogsRequestModel.Results.Contains(tcl.Result));
        }

        if (!string.IsNullOrEmpty(testCaseLogsRequestModel.OrderBy))
        {
            testCaseLogs = testCaseLogs.Sort(testCaseLogsRequestModel.OrderBy);
        }

        return testCaseLogs;
    }

    /// <summary>
    /// The execution's logs, or those of them named by TestCaseLogIds, whether or not their test
    /// case still exists (the test case is loaded where it does).
    /// </summary>
    private IQueryable<TestCaseLogEntity> FetchTestCaseLogs(Guid testExecutionId, TestCaseLogsRequestModel testCaseLogsRequestModel)
    {
        var testCaseLogs = GetQueryable<TestCaseLogEntity>()
            .Include(tcl => tcl.TestCase)
            .Where(tcl => tcl.TestExecutionId == testExecutionId);

        // The id filter is added only when the list is non-empty; a null or empty list keeps every
        // log of the execution.
        if (testCaseLogsRequestModel?.TestCaseLogIds?.Length > 0)
        {
            testCaseLogs = testCaseLogs.Where(tcl => testCaseLogsRequestModel.TestCaseLogIds.Contains(tcl.Id));
        }

        return testCaseLogs;
    }

    /// <summary>
    /// Both branches use the same inner join and differ only in the optional id filter; the test
    /// case navigation is not included here.
    /// </summary>
    private IQueryable<TestCaseLogEntity> FetchTestCaseLogsHavingTestCases(Guid testExecutionId, TestCaseLogsRequestModel testCaseLogsRequestModel)
    {
        var testCaseLogs = (testCaseLogsRequestModel?.TestCaseLogIds?.Length > 0)
                        ? (from tcl in GetQueryable<TestCaseLogEntity>()
                           join tc in GetQueryable<TestCaseEntity>() on tcl.TestCaseId equals tc.Id
                           where tcl.TestExecutionId == testExecutionId && testCaseLogsRequestModel.TestCaseLogIds.Contains(tcl.Id)
                           select tcl)
                        : (from tcl in GetQueryable<TestCaseLogEntity>()
                           join tc in GetQueryable<TestCaseEntity>() on tcl.TestCaseId equals tc.Id
                           where tcl.TestExecutionId == testExecutionId
                           select tcl);

        return testCaseLogs;
    }

    /// <summary>
    /// The task gets the same ids, up to five retries and a ten-minute timeout, and takes its
    /// correlation id and tenant from the current operation context, which must be set.
    /// </summary>
    private async Task TriggerTestCaseLogsCleanUpAsync(IEnumerable<Guid> testCaseLogIds)
    {
        await _backgroudTaskService.EnqueueAsync<TestCaseLogDeleteBackgroundTaskHandler>(
                            new TestCaseLogDeleteBackgroundTaskArgs()
                            {
                                TestCaseLogIds = testCaseLogIds
                            },
                            new BackgroundTaskOptions()
                            {
                                CorrelationId = _operationContextAccessor.OperationContext.CorrelationId,
                                TenantId = _operationContextAccessor.OperationContext.TenantKey,
                                MaxRetries = 5,
                                Timeout = TimeSpan.FromSeconds(600)
                            });
    }
}
