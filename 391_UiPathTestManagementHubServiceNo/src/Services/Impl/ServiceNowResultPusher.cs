/*
 * Pushes a Test Manager execution's test case logs to ServiceNow as test results and records
 * locally which ones were accepted. Push first resolves the ServiceNow suite sys_id, opening a
 * suite and storing a mapping row on first use. It then sends the logs in batches, keying each log
 * by a fresh correlation GUID so the per-result responses can be matched back to their logs. For a
 * final execution status it closes the suite and deletes this execution's local rows.
 */
using UiPath.TestManagementHub.ServiceNow.Api;
using UiPath.TestManagementHub.ServiceNow.Api.Abstractions.DTOs;
using UiPath.TestManagementHub.ServiceNow.Connector.Extensions;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.WebApiCommon;


namespace UiPath.TestManagementHub.ServiceNow.Connector.Services.Impl;

public class ServiceNowResultPusher : IServiceNowResultPusher
{
    private readonly IServiceNowTestExecutionService _testExecutionService;
    private readonly IServiceNowTestCaseLogService _testCaseLogService;
    private readonly IGuidCreator _guidCreator;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IAttachmentFacade _attachmentFacade;

    public const int BATCH_SIZE = 10;

    public ServiceNowResultPusher(
        IServiceNowTestExecutionService testExecutionService,
        IServiceNowTestCaseLogService testCaseLogService,
        IGuidCreator guidCreator,
        IOperationContextAccessor operationContextAccessor,
        IAttachmentFacade attachmentFacade)
    {
        _testExecutionService = testExecutionService ?? throw new ArgumentNullException(nameof(testExecutionService));
        _testCaseLogService = testCaseLogService ?? throw new ArgumentNullException(nameof(testCaseLogService));
        _guidCreator = guidCreator ?? throw new ArgumentNullException(nameof(guidCreator));
        _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
        _attachmentFacade = attachmentFacade ?? throw new ArgumentNullException(nameof(attachmentFacade));
    }

    public async Task Push(
        IServiceNowApiClient client,
        Guid connectionId,
        TestExecutionDto tmTestExecution,
        TestCaseLogDto[] tmTestCaseLogs,
        IDictionary<Guid, string> tmTestCaseIdToSysId)
    {
        // A null or empty array returns before any lookup, so no suite is opened for an execution
        // with nothing to report, and a final status is not acted on either.
        if (tmTestCaseLogs == null || !tmTestCaseLogs.Any())
        {
            return;
        }

        string testExecutionSysId = await GetOrCreateTestExecutionSysId(client, connectionId, tmTestExecution);

        // Integer division with the inclusive loop bound gives one extra pass: 25 logs give
        // batches = 2 and passes of 10, 10 and 5 logs; 20 logs give passes of 10, 10 and 0, and
        // ProcessBatch drops the empty one.
        int batches = tmTestCaseLogs.Length / BATCH_SIZE;
        for (int batch = 0; batch <= batches; batch++)
        {
            var logBatch = CreateBatchWithCorrelationId(tmTestCaseLogs, batch);
            await ProcessBatch(client, connectionId, tmTestCaseIdToSysId, logBatch, testExecutionSysId);
        }

        // Cleanup runs after all batches; with the mapping rows deleted, a later push for this
        // execution would find no stored suite and open a new one.
        if (tmTestExecution.Status.IsFinal())
        {
            await client.CloseTestExecutionSuiteAsync(testExecutionSysId,
                tmTestExecution.ExecutionFinished.ToServiceNowDateTimeString());

            await _testCaseLogService.DeleteByConnectionIdAndExecutionIdAsync(
                connectionId, tmTestExecution.Id);
            await _testExecutionService.DeleteByConnectionIdAndExecutionIdAsync(
                connectionId, tmTestExecution.Id);
        }
    }

    /// <summary>
    /// Takes the batch-th slice of up to BATCH_SIZE logs, e.g. batch 2 skips 20 and takes logs 20
    /// to 29. Each log is keyed by a new GUID that travels to ServiceNow as the correlation id and
    /// comes back in the response; ToDictionary throws if the creator repeats a GUID.
    /// </summary>
    private Dictionary<Guid, TestCaseLogDto> CreateBatchWithCorrelationId(
        TestCaseLogDto[] tmTestCaseLogs, int batch)
    {
        return tmTestCaseLogs
            .Skip(BATCH_SIZE * batch)
            .Take(BATCH_SIZE)
            .ToDictionary(
                _ => _guidCreator.CreateGuid(),
                log => log
            );
    }

    /// <summary>
    /// Sends the whole batch in one call, then records and uploads per successful result; the
    /// finally closes the ServiceNow batch run even if recording or uploading throws, but a failed
    /// send closes nothing.
    /// </summary>
    private async Task ProcessBatch(
        IServiceNowApiClient client,
        Guid connectionId,
        IDictionary<Guid, string> tmTestCaseIdToSysId,
        Dictionary<Guid, TestCaseLogDto> logBatch,
        string testExecutionSysId)
    {
        if (logBatch == null || logBatch.Count == 0) return;

        var snowLogBatch = logBatch.Select(logWithCorrelation =>
            logWithCorrelation.Value.ToServiceNowTestResult(logWithCorrelation.Key, tmTestCaseIdToSysId)
        ).ToArray();

        var testResultsResponse = await PushTestResultsToServiceNowAsync(testExecutionSysId, snowLogBatch, client);
        var testResults = testResultsResponse.TestResult;

        try
        {
            await MarkTestCaseLogsAsSynchronized(connectionId, testResults, logBatch);

            await UploadAttachmentsForTestCaseLogs(client, testResults, logBatch);
        }
        finally
        {
            await client.CloseBatchAsync(testExecutionSysId, testResultsResponse.RunSysId);
        }
    }

    /// <summary>
    /// Results not reporting success are skipped, so only accepted logs get a local row. The
    /// correlation id is parsed back into the GUID key to find the original log; Guid.Parse or the
    /// lookup throws for an id not in this batch.
    /// </summary>
    private async Task MarkTestCaseLogsAsSynchronized(
        Guid connectionId,
        TestResultResponseDto[] testResults,
        Dictionary<Guid, TestCaseLogDto> logBatch)
    {
        foreach (var testResult in testResults)
        {
            if (!testResult.IsSuccess())
            {
                continue;
            }

            string logSysId = testResult.TestResultSysId;
            var tmTcl = logBatch[Guid.Parse(testResult.CorrelationId)];

            var createTestCaseLog = new Abstractions.Commands.CreateTestCaseLog
            {
                SysId = logSysId,
                ConnectionId = connectionId,
                TmTestExecutionId = tmTcl.TestExecutionId,
                TmTestCaseId = tmTcl.TestCaseId,
                VariationId = tmTcl.VariationId
            }.UseCommandContext(_operationContextAccessor);

            await _testCaseLogService.CreateAsync(createTestCaseLog);
        }
    }

    /// <summary>
    /// Uses the same success filter and correlation lookup as MarkTestCaseLogsAsSynchronized,
    /// streaming each log's attachments and uploading them one at a time.
    /// </summary>
    private async Task UploadAttachmentsForTestCaseLogs(
        IServiceNowApiClient client,
        TestResultResponseDto[] testResults,
        Dictionary<Guid, TestCaseLogDto> logBatch)
    {
        foreach (var testResult in testResults)
        {
            if (!testResult.IsSuccess())
            {
                continue;
            }

            string logSysId = testResult.TestResultSysId;
            var tmTcl = logBatch[Guid.Parse(testResult.CorrelationId)];

            await foreach (var attachment in _attachmentFacade.GetAttachmentsForLogAsync(tmTcl))
            {
                await UploadAttachmentsAsync(attachment, logSysId, client);
            }
        }
    }

    /// <summary>
    /// A suite is opened in ServiceNow, with the execution's name, description and start time, only
    /// when no stored row exists for this connection and execution; its sys_id is then saved so
    /// repeated pushes reuse one suite.
    /// </summary>
    private async Task<string> GetOrCreateTestExecutionSysId(
        IServiceNowApiClient client, Guid connectionId, TestExecutionDto tmTestExecution)
    {
        var serviceNowTestExecution =
            await _testExecutionService.GetByTmTestExecutionIdForConnectionAsync(connectionId, tmTestExecution.Id);
        if (serviceNowTestExecution == null)
        {
            string sysId = (await client.OpenTestExecutionSuiteAsync(tmTestExecution.Name,
                tmTestExecution.Description, tmTestExecution.ExecutionStart.ToServiceNowDateTimeString())).SysId;

            var createTestExecution = new Abstractions.Commands.CreateTestExecution
            {
                ConnectionId = connectionId,
                SysId = sysId,
                TmTestExecutionId = tmTestExecution.Id
            }.UseCommandContext(_operationContextAccessor);

            serviceNowTestExecution = await _testExecutionService.CreateAsync(createTestExecution);
        }

        return serviceNowTestExecution.SysId;
    }

    #region push

    private async Task<TestResultsResponseDto> PushTestResultsToServiceNowAsync(
        string testExecutionSuiteSysId, TestResultDto[] testResults, IServiceNowApiClient client)
    {
        var apiResponse = await client.UpdateResultAsync(
            testExecutionSuiteSysId, testResults);

        return apiResponse;
    }

    private async Task UploadAttachmentsAsync(
        Common.DTOs.AttachmentContentDto attachment,
        string testResultSysId, IServiceNowApiClient client)
    {
        // Attaches the file to the test result record by table name and sys_id;
        // Convert.FromBase64String throws FormatException on malformed content.
        await client.UploadAttachmentAsync("sn_test_management_test_result",
            testResultSysId,
            attachment.FileName,
            Convert.FromBase64String(attachment.Base64));
    }

    #endregion
}
