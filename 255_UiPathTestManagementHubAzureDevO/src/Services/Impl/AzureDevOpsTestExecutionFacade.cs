using UiPath.TestManagementHub.AzureDevOps.Api;
using UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using TestCaseResultDto = UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs.TestCaseResultDto;
using TestExecutionDto = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.TestExecutionDto;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Services.Impl;

public class AzureDevOpsTestExecutionFacade : IAzureDevOpsTestExecutionFacade
{
    private readonly IAzureDevOpsTestCaseService _testCaseService;
    private readonly IAttachmentFacade _attachmentFacade;
    private readonly IAzureDevOpsConnectionService _connectionService;
    private readonly IAzureDevOpsConfigurationService _configurationService;
    private readonly ITestManagerExecutionFacade _testManagerExecutionFacade;
    private readonly IAzureDevOpsApiClientFactory _clientFactory;
    private readonly IServiceProxy<IOrchestratorSharedService> _orchestratorSharedService;

    public AzureDevOpsTestExecutionFacade(IAzureDevOpsTestCaseService testCaseService,
        IAzureDevOpsConnectionService connectionService,
        IAzureDevOpsConfigurationService configurationService,
        ITestManagerExecutionFacade testManagerExecutionFacade,
        IAzureDevOpsApiClientFactory clientFactory, 
        IAttachmentFacade attachmentFacade,
        IServiceProxy<IOrchestratorSharedService> orchestratorSharedService)
    {
        _testCaseService = testCaseService ?? throw new ArgumentNullException(nameof(testCaseService));
        _connectionService = connectionService ?? throw new ArgumentNullException(nameof(connectionService));
        _configurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));
        _testManagerExecutionFacade = testManagerExecutionFacade ?? throw new ArgumentNullException(nameof(testManagerExecutionFacade));
        _clientFactory = clientFactory ?? throw new ArgumentNullException(nameof(clientFactory));
        _attachmentFacade = attachmentFacade ?? throw new ArgumentNullException(nameof(attachmentFacade));
        _orchestratorSharedService = orchestratorSharedService ?? throw new ArgumentNullException(nameof(orchestratorSharedService));
    }

    /// <inheritdoc/>
    public async Task SynchronizeTestExecutionAsync(SyncAzureDevOpsTestExecution syncExecution)
    {
        // An empty connection list makes this a no-op.
        var connections = await _connectionService.GetExecutionConnectionsByTmProjectIdAsync(
            syncExecution.TmProjectId);

        foreach (var connection in connections)
        {
            // Each connection can point to a different server and project, so a separate client is
            // built per connection.
            var client = await GetClientForConnectionAsync(connection);
            await SynchronizeTestResultsAsync(client, connection.Id, syncExecution.TmTestExecutionId);
        }
    }

    private async Task SynchronizeTestResultsAsync(IAzureDevOpsApiClient client, Guid connectionId,
        Guid tmTestExecutionId)
    {
        // obtain tm execution
        var tmTestExecution = await _testManagerExecutionFacade.GetTestExecutionByIdAsync(tmTestExecutionId);
        // due to how the sync works atm, this will be triggered on finished AND every 3 seconds
        // we don't want to send that many requests, that will trigger rate limit in ADO
        if (!tmTestExecution.Status.IsFinal())
            // not final, don't do anything
            return;

        // obtain [test case] <> RemoteTestCaseMapping
        var testCases = (await _testCaseService.GetTestCasesForConnection(connectionId)).ToList();
        var tmTestCaseIds = testCases.Select(tc => tc.TmTestCaseId);

        // obtain test results from test case logs
        var tmTestCaseLogsGroupedByTmTestCaseId = (await _testManagerExecutionFacade
                .GetTestCaseLogsInTestExecutionForTestCasesAsync(tmTestExecution.Id, tmTestCaseIds))
            .GroupBy(tcl => tcl.TestCaseId)
            .ToList();

        // No logs for any linked test case means nothing to report, so no empty runs are created
        // in Azure DevOps.
        if (!tmTestCaseLogsGroupedByTmTestCaseId.Any()) return;

        // Only test cases that actually have logs in this execution are mapped, so runs are
        // created just for executed cases. ToDictionary throws on a duplicate TmTestCaseId for the
        // connection.
        var tmTestCaseIdToAzureDevOpsId =
            MapTmTestCaseIdToAzureDevOpsIdAsync(testCases, tmTestCaseLogsGroupedByTmTestCaseId);

        // test runs are created once per test execution
        var runs = await CreateTestRunsForExecutionAsync(tmTestExecution,
            tmTestCaseIdToAzureDevOpsId.Values, client);

        // Results for a test case are created in every run, then each of its log attachments is
        // uploaded to every one of those results; an execution with 3 runs and 2 log files
        // produces 6 attachment uploads for that case.
        foreach (var testCaseLogGroup in tmTestCaseLogsGroupedByTmTestCaseId)
        {
            var results = await CreateTestResultsForTestCaseInRunsAsync(
                tmTestExecution, testCaseLogGroup, tmTestCaseIdToAzureDevOpsId, runs, client);
            // we push all logs for a test case in a test run
            // because data driven tests are executed from tmTestExecution, sharing the same execution id
            // they will only be seen on the first DT iteration (due to assigning logs to execution on first iteration)
            // this is why we create the logs at this step, for all test cases in the same test run
            // for every test case and every test run, we need to push the logs
            // from each test case log, we can obtain the attachments from tm
            await foreach (var attachment in _attachmentFacade.GetAttachmentsForLogs(testCaseLogGroup))
            {
                // then we push these logs to each result we create
                await UploadAttachmentsAsync(attachment, results.ToArray(), client);
            }
        }

        // complete the runs
        await client.SetTestRunStateAsync(runs, TestRunState.Completed);
    }

    /// <summary>
    /// Runs are materialized to an array because they are passed to every result creation and
    /// finally to the completion call.
    /// </summary>
    private static async Task<TestRunDto[]> CreateTestRunsForExecutionAsync(
        TestExecutionDto tmTestExecution,
        IEnumerable<string> azureTestCaseIds,
        IAzureDevOpsApiClient client)
    {
        return (await client.CreateTestRunsForTestExecutionAsync(azureTestCaseIds,
            tmTestExecution.Name, tmTestExecution.Description,
            tmTestExecution.ExecutionStart, tmTestExecution.ExecutionFinished)).ToArray();
    }

    private async Task<ICollection<TestCaseResultDto>> CreateTestResultsForTestCaseInRunsAsync(
        TestExecutionDto tmTestExecution,
        IGrouping<Guid,TestCaseLogDto> testCaseLogGroup,
        IDictionary<Guid,string> tmTestCaseIdToAzureDevOpsId,
        TestRunDto[] runs,
        IAzureDevOpsApiClient client)
    {
        var firstExecution = testCaseLogGroup.First();
        // The first log decides whether the whole group is treated as data-driven, so all
        // iterations of a test case are expected to share that trait.
        var hasDataVariation = !string.IsNullOrEmpty(firstExecution.VariationId);
        var tmTestCaseId = testCaseLogGroup.Key;
        // Throws KeyNotFoundException if a log group's test case has no mapping, so every grouped
        // TestCaseId must appear in the dictionary built from the connection's test cases; both
        // come from the same test case list, which keeps them aligned.
        var azureTestCaseId = tmTestCaseIdToAzureDevOpsId[tmTestCaseId];
        
        var testCaseLogStats = _testManagerExecutionFacade.GetTestCaseLogStats(hasDataVariation, testCaseLogGroup);
        // The execution status is always final by this point, since non-final executions return
        // before results are created, so the comment depends only on data variation.
        var comment = ConstructComment(tmTestExecution.Status.IsFinal(), hasDataVariation, testCaseLogGroup);
        
        // Only the first iteration's identifiers are used for the lookup, matching logs being
        // attached to the execution on the first iteration.
        var testCaseExecutionInfo = await _orchestratorSharedService.Service.GetTestCaseExecutionIdAndFolderKeysAsync(
            firstExecution.TestCaseId, firstExecution.TestExecutionId, firstExecution.VariationId, false);
        // When no execution info is found, the outcome is NotExecuted regardless of the logged
        // result.
        var resultOutcome = testCaseExecutionInfo == null
            ? TestResultOutcome.NotExecuted
            : GetTestOutcomeStatusFromResult(testCaseLogStats.Result);
        
        // for each result, we need to create a test case result IN EVERY test run
        // because result only receives one testCase id, we need to create async tasks for every result
        // and we split our execution logs into multiple result, because only one can be sent for every id
        return await client.CreateTestResultsForTestCaseInRunsAsync(azureTestCaseId, comment,
            resultOutcome, testCaseLogStats.ExecutionStart, testCaseLogStats.ExecutionEnd, runs);
    }

    /// <summary>
    /// Despite the Async suffix this runs synchronously and returns the dictionary directly.
    /// </summary>
    private IDictionary<Guid, string> MapTmTestCaseIdToAzureDevOpsIdAsync(
        List<AzureDevOpsTestCaseDto> testCases,
        IList<IGrouping<Guid,TestCaseLogDto>> tmTestCaseLogsForExecutionGroupedByTmTestCaseId)
    {
        // This sequence is lazy and is re-enumerated for every test case checked by Contains.
        var tmTestCaseIds = tmTestCaseLogsForExecutionGroupedByTmTestCaseId.Select(tcl => tcl.Key);
        
        return testCases
            .Where(tc => tmTestCaseIds.Contains(tc.TmTestCaseId))
            .ToDictionary(tc => tc.TmTestCaseId, tc => tc.AzureDevOpsId);
    }

    private async Task<IAzureDevOpsApiClient> GetClientForConnectionAsync(AzureDevOpsConnectionDto connection)
    {
        var project = connection.ProjectName;
        var url = connection.ServerUrl;
        // The stored token is encrypted and is decrypted per connection each time a client is
        // built, never cached here.
        var pat = await _configurationService.DecryptPatAsync(connection.PersonalAccessToken);
        
        return _clientFactory.CreateAzureDevOpsApiClient(url, project, pat);
    }

    private async Task UploadAttachmentsAsync(AttachmentContentDto attachment,
        ICollection<TestCaseResultDto> results, 
        IAzureDevOpsApiClient client)
    {
        // repeat for all test runs (this test execution has a TmTestRun for every test case, therefore an ADO TestRun)
        // we show the logs in all test runs
        foreach (var result in results)
        {
            await client.CreateTestResultAttachmentAsync(result.TestRun.Id,result.Id,
                new AttachmentDto
                {
                    FileName = attachment.FileName,
                    // tm executed test cases produce logs, no other attachment types
                    AttachmentType = "GeneralAttachment",
                    Base64 = attachment.Base64
                });
        }
    }

    /// <summary>
    /// None and any unmapped result both map to None, so Azure DevOps cannot tell them apart.
    /// </summary>
    private TestResultOutcome GetTestOutcomeStatusFromResult(Result result)
    {
        return result switch
        {
            Result.Passed => TestResultOutcome.Passed,
            Result.Failed => TestResultOutcome.Failed,
            Result.None => TestResultOutcome.None,
            // other results will be counted as "none"
            _ => TestResultOutcome.None
        };
    }

    /// <summary>
    /// Returns an empty comment for non-data-driven test cases, leaving the result comment blank.
    /// </summary>
    private string ConstructComment(bool executionFinished, bool hasDataVariation, IEnumerable<TestCaseLogDto> testCaseLogs)
    {
        // we add statistics about how many passed/failed if data driven test is finished
        if (executionFinished && hasDataVariation)
        {
            return GetStatisticsFromResults(testCaseLogs.Select(tcl => tcl.Result).ToList());
        }

        // otherwise, don't add
        return string.Empty;
    }
    
    /// <summary>
    /// Counts cover only Passed, Failed and None; other results are in no bucket, so the three
    /// numbers can sum to less than the iteration count. For results Passed, Passed, Failed this
    /// gives "2 passed; 1 failed; 0 none".
    /// </summary>
    private string GetStatisticsFromResults(List<Result> results)
    {
        var passed = results.Count(result => result == Result.Passed);
        var failed = results.Count(result => result == Result.Failed);
        var none = results.Count(result => result == Result.None);

        return $"{passed} passed; {failed} failed; {none} none";
    }
}
