/*
 * Pushes a test-management execution's results into qTest for each qTest execution connection of
 * the execution's project. For every connection a client is built from the mapped configuration.
 * The execution is then matched to one qTest test suite, created once and remembered through the
 * execution service, and each test case log to a test run against the latest approved test case
 * version, remembered through the test case log service. Test logs, screenshots and an assertion
 * table comment are written only once the execution status is final. After that, the remembered
 * suite and run records for that connection and execution are deleted.
 */
using System.Text;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Qtest.Api;
using UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using TestExecutionDto = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.TestExecutionDto;
using TestCaseDto = UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs.TestCaseDto;

namespace UiPath.TestManagementHub.Qtest.Connector.Services.Impl
{
    public class QtestTestExecutionFacade : IQtestTestExecutionFacade
    {
        /// <summary>
        /// Arguments are the 1-based screenshot index and an extension that includes its dot, so
        /// index 2 with ".png" gives "screenshot_2.png".
        /// </summary>
        public const string ScreenshotNameTemplate = "screenshot_{0}{1}";
        private readonly ILogger<QtestTestExecutionFacade> _logger;

        private readonly IMapper _mapper;
        private readonly IQtestApiClientFactory _clientFactory;
        /// <summary>
        /// Reached through its Service property, it supplies the execution id with folder keys, the
        /// assertions and the screenshot stream for a test case log.
        /// </summary>
        private readonly IServiceProxy<IOrchestratorSharedService> _orchestratorSharedService;
        private readonly IQtestTestExecutionService _qtestTestExecutionService;
        private readonly IQtestTestCaseLogService _qtestTestCaseLogService;
        /// <summary>
        /// Each method that needs scoped services creates its own scope and disposes it when it
        /// returns, so those services never outlive one call.
        /// </summary>
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public QtestTestExecutionFacade(ILogger<QtestTestExecutionFacade> logger, IMapper mapper, IQtestApiClientFactory clientFactory, IServiceProxy<IOrchestratorSharedService> orchestratorSharedService, IQtestTestExecutionService qtestTestExecutionService, IQtestTestCaseLogService qtestTestCaseLogService, IServiceScopeFactory serviceScopeFactory)
        {
            _logger = logger;
            _mapper = mapper;
            _clientFactory = clientFactory;
            _orchestratorSharedService = orchestratorSharedService;
            _qtestTestCaseLogService = qtestTestCaseLogService;
            _serviceScopeFactory = serviceScopeFactory;
            _qtestTestExecutionService = qtestTestExecutionService;
        }

        /// <summary>
        /// Connections are handled one after another, and an exception from one ends the loop, so
        /// later connections are not synchronized in that call.
        /// </summary>
        public async Task SynchronizeTestExecutionAsync(Payloads.Commands.SyncQtestTestExecution syncExecution)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            var connectionService = scope.ServiceProvider.GetRequiredService<IQtestConnectionService>();
            // A project with no execution connections yields an empty loop, and nothing is sent to
            // qTest.
            var connections = await connectionService.GetExecutionConnectionsByTmProjectIdAsync(syncExecution.TmProjectId);
            foreach(var connection in connections)
            {
                var client = _clientFactory.CreateClient(_mapper.Map<QtestConfiguration>(connection));
                await SynchronizeTestResultsAsync(client, connection, syncExecution.TmTestExecutionId);
            }
        }

        /// <summary>
        /// Works out which test case logs belong to test cases mapped on this connection, makes
        /// sure a suite and per-log runs exist, and only for a final execution writes results and
        /// then clears the stored mapping records.
        /// </summary>
        private async Task SynchronizeTestResultsAsync(IQtestApiClient client, QtestConnectionDto connectionDto, Guid tmTestExecutionId)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            var testManagerExecutionFacade = scope.ServiceProvider.GetRequiredService<ITestManagerExecutionFacade>();
            var qtestTestCaseService = scope.ServiceProvider.GetRequiredService<IQtestTestCaseService>();

            var tmTestExecution = await testManagerExecutionFacade.GetTestExecutionByIdAsync(tmTestExecutionId);
            int qTestProjectId = connectionDto.ProjectId;

            // Only test cases mapped on this connection are considered, so logs for unmapped test
            // cases are never requested.
            List<QtestTestCaseDto> testCasesFromQtestSchema = (await qtestTestCaseService.GetTestCasesByConnectionIdAsync(connectionDto.Id)).ToList();
            var tmTestCaseIds = testCasesFromQtestSchema.Select(tc => tc.TmTestCaseId);

            var tmTestCaseLogs = (await testManagerExecutionFacade.GetTestCaseLogsInTestExecutionForTestCasesAsync(tmTestExecution.Id, tmTestCaseIds)).ToList();
            if (tmTestCaseLogs.Any())
            {
                var logsWithTestRunCreated = (await _qtestTestCaseLogService.GetAllByConnectionIdAndTmTestExecutionIdAsync(connectionDto.Id, tmTestExecution.Id)).ToList();
                // ToDictionary needs each TmTestCaseId to appear once in the mapping; a duplicate
                // throws ArgumentException.
                var testCaseQtestSchemaGroupedByTmTestCaseId = testCasesFromQtestSchema.ToDictionary(tc => tc.TmTestCaseId, tc => tc);

                // The suite is ensured before the status check, so it and the runs exist in qTest
                // while the execution is still in progress.
                int testSuiteId = await GetOrCreateTestSuiteId(client, qTestProjectId, connectionDto.Id, tmTestExecution);

                foreach (var tmTestCaseLog in tmTestCaseLogs)
                {
                    // Logs were requested only for the mapped ids, so each log's TestCaseId is
                    // expected to be a key here; a missing key throws KeyNotFoundException.
                    var testCaseQtestSchema = testCaseQtestSchemaGroupedByTmTestCaseId[tmTestCaseLog.TestCaseId];
                    // Earlier calls may already have created the run; logsWithTestRunCreated lets
                    // that run be reused instead of creating a duplicate.
                    var testRunDetails = await GetOrCreateTestRunAgainstApprovedTestCaseVersion(client, qTestProjectId,
                        testSuiteId, testCaseQtestSchema.QtestId, connectionDto.Id, logsWithTestRunCreated, tmTestCaseLog);

                    if (testRunDetails.NoApprovedVersionExists)
                    {
                        _logger.LogWarning("No approved version of test case exists in qTest, skipping the test case, qTestTestCaseId = {}", testCaseQtestSchema.QtestId);
                        continue;
                    }
                    // For a non-final execution only the suite and runs are ensured, and results
                    // wait for a later call made after the status becomes final.
                    if (!tmTestExecution.Status.IsFinal()) continue;

                    // this runs only for terminal test execution states
                    var qTestTestCaseLog = testRunDetails.TestCaseLog;
                    // CreateTestLog reads ExecutionStart and ExecutionEnd with .Value, so both
                    // must be set; a null value throws InvalidOperationException.
                    var testLog = await CreateTestLog(client, qTestProjectId, qTestTestCaseLog.QtestTestRunId, qTestTestCaseLog.QtestTestCaseVersionId, tmTestCaseLog);

                    var orchDetails = await GetExecutionInfoAndAssertionsByTestCaseLogAsync(tmTestCaseLog);
                    // Assertions are synced only when Orchestrator returned execution info and at
                    // least one assertion; the null-conditional covers a null assertion list.
                    if (orchDetails.TestExecutionIdWithFolderKeysDto != null && orchDetails.Assertions?.Any() == true)
                    {
                        // Update test logs with assertion details
                        await SyncAssertionDetails(client, qTestProjectId, qTestTestCaseLog.QtestTestRunId, testLog.Id, orchDetails, tmTestCaseLog);
                    }
                }

                // After the test execution processes are completed ie: moved to terminal state, do the cleanup
                if (tmTestExecution.Status.IsFinal())
                {
                    // The stored records are removed, so a repeated sync of the same final
                    // execution finds no suite or runs and creates new ones.
                    await _qtestTestCaseLogService.DeleteByConnectionIdAndExecutionIdAsync(connectionDto.Id, tmTestExecution.Id);
                    await _qtestTestExecutionService.DeleteByConnectionIdAndExecutionIdAsync(connectionDto.Id, tmTestExecution.Id);
                }
            }
        }

        /// <summary>
        /// Looks up the stored suite mapping for this connection and execution. If there is none,
        /// it creates a suite named after the execution and persists the mapping with the current
        /// operation context, then returns the suite id.
        /// </summary>
        private async Task<int> GetOrCreateTestSuiteId(IQtestApiClient client, int qTestProjectId, Guid connectionId, TestExecutionDto tmTestExecution)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            var operationContextAccessor = scope.ServiceProvider.GetRequiredService<IOperationContextAccessor>();

            var qTestTestExecution = await _qtestTestExecutionService.GetByConnectionIdAndTmTestExecutionIdAsync(connectionId, tmTestExecution.Id);
            if (qTestTestExecution == null)
            {
                var testSuite = await CreateTestSuite(client, qTestProjectId, tmTestExecution);
                var createTestExecution = new CreateTestExecution
                {
                    ConnectionId = connectionId,
                    QtestTestSuiteId = testSuite.Id,
                    TmTestExecutionId = tmTestExecution.Id,
                }.UseCommandContext(operationContextAccessor);
                // The record returned by CreateAsync replaces the null lookup result, so the suite
                // id below comes from the persisted record.
                qTestTestExecution = await _qtestTestExecutionService.CreateAsync(createTestExecution);
            }
            return qTestTestExecution.QtestTestSuiteId;
        }


        /// <summary>
        /// Returns the stored log when this test case and variation already has a run. It returns
        /// the flag true and a null log when no approved version exists. Otherwise it creates a run
        /// and persists a new log record.
        /// </summary>
        private async Task<(bool NoApprovedVersionExists, QtestTestCaseLogDto TestCaseLog)> GetOrCreateTestRunAgainstApprovedTestCaseVersion(IQtestApiClient client,int qtestProjectId, int qtestTestSuiteId, int qtestTestCaseId, 
            Guid connectionId, IEnumerable<QtestTestCaseLogDto> testCaseLogsQtestSchema, TestCaseLogDto tmTestCaseLog)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            var qtestClientFacade = scope.ServiceProvider.GetRequiredService<IQtestClientFacade>();
            var operationContextAccessor = scope.ServiceProvider.GetRequiredService<IOperationContextAccessor>();

            // multiple runs of a test case are told apart by their data variation id
            var existingLog = testCaseLogsQtestSchema.FirstOrDefault(log => log.TmTestCaseId == tmTestCaseLog.TestCaseId && log.VariationId == tmTestCaseLog.VariationId);
            if (existingLog != null)
            {
                return (false, existingLog);
            }

            // create a test run against the latest approved version of the test case, if one exists
            var approvedTestCase = await qtestClientFacade.GetLatestApprovedTestCaseVersion(client, qtestProjectId, qtestTestCaseId);
            // A null result sends back no log, and the caller skips this test case before touching
            // TestCaseLog.
            if (approvedTestCase == null)
            {
                // no approved version of the test case exists
                return (NoApprovedVersionExists: true, TestCaseLog: null);
            }

            var testRun = await CreateTestRun(client, qtestProjectId, qtestTestSuiteId, approvedTestCase, tmTestCaseLog);
            var createTestCaseLog = new CreateTestCaseLog
            {
                QtestTestRunId = testRun.Id,
                QtestTestCaseVersionId = approvedTestCase.TestCaseVersionId,
                ConnectionId = connectionId,
                TmTestExecutionId = tmTestCaseLog.TestExecutionId,
                TmTestCaseId = tmTestCaseLog.TestCaseId,
                VariationId = tmTestCaseLog.VariationId
            }.UseCommandContext(operationContextAccessor);
            // The persisted run id and version id are what CreateTestLog and SyncAssertionDetails
            // use for this log.
            return (NoApprovedVersionExists: false, TestCaseLog: await _qtestTestCaseLogService.CreateAsync(createTestCaseLog));
        }

        private Task<TestSuiteDto> CreateTestSuite(IQtestApiClient client, int qTestProjectId, TestExecutionDto tmTestExecution)
        {
            var testSuite = new TestSuiteDto { Name = tmTestExecution.Name };
            return client.CreateTestSuite(qTestProjectId, testSuite);
        }

        private async Task<TestRunDto> CreateTestRun(IQtestApiClient client, int qTestProjectId, int parentId,
            TestCaseDto qTestTestcase, TestCaseLogDto tmTestCaseLog)
        {
            // Test case "Login" with variation "row3" gives "Login(row3)", while a null or
            // whitespace-only variation keeps just "Login".
            string testRunName = string.IsNullOrWhiteSpace(tmTestCaseLog.VariationId) ? qTestTestcase.Name :
                                 qTestTestcase.Name + "(" + tmTestCaseLog.VariationId + ")";
            var testRun = new TestRunDto
            {
                ParentId = parentId,
                Name = testRunName,
                TestCase = new TestCaseDto
                {
                    Id = qTestTestcase.Id,
                    TestCaseVersionId = qTestTestcase.TestCaseVersionId
                }
            };
            // "test-suite" names the kind of parent that ParentId refers to, which here is the
            // suite from GetOrCreateTestSuiteId.
            return await client.CreateTestRun(qTestProjectId, "test-suite", testRun);
        }

        private Task<TestLogDto> CreateTestLog(IQtestApiClient client, int qTestProjectId, int testRunId,
            int qTestTestCaseVersionId, TestCaseLogDto tmTestCaseLog)
        {
            // The status comes from BusinessResult; the Result property is used only in the
            // variation header of the assertion comment.
            var testLog = new TestLogDto
            {
                ExeStartDate = tmTestCaseLog.ExecutionStart!.Value,
                ExeEndDate = tmTestCaseLog.ExecutionEnd!.Value,
                Status = GetTestOutcomeStatusFromResult(tmTestCaseLog.BusinessResult),
                TestCaseVersionId = qTestTestCaseVersionId
            };
            return client.CreateTestLog(qTestProjectId, testRunId, testLog);
        }

        /// <summary>
        /// Failed maps to 602, Passed to 601, and any other result keeps 605.
        /// </summary>
        private StatusDto GetTestOutcomeStatusFromResult(Result businessResult)
        {
            int qtestStatus = 605;
            switch (businessResult)
            {
                case Result.Failed:
                    qtestStatus = 602;
                    break;
                case Result.Passed:
                    qtestStatus = 601;
                    break;
                default: break;
            }

            // Only Id is set on the status, so qTest identifies the outcome by that number alone.
            return new StatusDto { Id = qtestStatus };
        }

        private async Task<(TestExecutionIdWithFolderKeysDto TestExecutionIdWithFolderKeysDto, IEnumerable<TestCaseAssertionDto> Assertions)> GetExecutionInfoAndAssertionsByTestCaseLogAsync(TestCaseLogDto tmTestCaseLog)
        {
            // A null result means Orchestrator returned no execution info for this log, and the
            // tuple (null, null) tells the caller to skip assertion syncing.
            var testCaseExecutionInfo = await _orchestratorSharedService.Service.GetTestCaseExecutionIdAndFolderKeysAsync(tmTestCaseLog.TestCaseId, tmTestCaseLog.TestExecutionId, tmTestCaseLog.VariationId, false);
            if (testCaseExecutionInfo == null)
            {
                return (null, null);
            }

            // ToList materializes the assertions once, so the caller's Any check and the later
            // enumerations reuse the same list.
            return (testCaseExecutionInfo, (await _orchestratorSharedService.Service.GetAssertionsByTestCaseLogAsync(testCaseExecutionInfo)).ToList());
        }

        private async Task SyncAssertionDetails(IQtestApiClient client, int qTestProjectId,
            int testRunId, int testLogId, (TestExecutionIdWithFolderKeysDto Dto, IEnumerable<TestCaseAssertionDto>) orchDetails, TestCaseLogDto tmTestCaseLog)
        {
            // SYNC SCREENSHOTS
            List<long> assertionIdsWithScreenshot = orchDetails.Item2.Where(a => a.HasScreenshot).Select(a => a.Id).ToList();
            // Maps the 1-based screenshot index to its uploaded file name; PrepareAssertionLogs
            // reads it back by the same index.
            Dictionary<int, string> indexVsReadableFileName = new Dictionary<int, string>();
            if (assertionIdsWithScreenshot.Any())
            {
                // Indexes follow the order in which screenshots stream in. PrepareAssertionLogs
                // numbers HasScreenshot assertions in assertion order, so the two orders must
                // match, one screenshot per id.
                int idx = 1;
                await foreach (var screenShot in _orchestratorSharedService.Service.GetScreenshotsByTestCaseLogAsync(assertionIdsWithScreenshot, orchDetails.Dto.FolderKeys))
                {
                    // Attach all assertions screenshots to test logs
                    string extension = MimeTypeMapper.GetExtensionFor(screenShot.ContentType) ?? ".jpg";
                    // This is a readable format which will be sent to qtest UI
                    string readableFileName = string.Format(ScreenshotNameTemplate, idx, extension);
                    // Decoding a screenshot whose Base64 text is invalid throws FormatException,
                    // which stops the remaining uploads and the comment.
                    await client.AddAttachmentAsync(qTestProjectId, "test-logs", testLogId,
                    readableFileName, Convert.FromBase64String(screenShot.Base64), screenShot.ContentType);
                    indexVsReadableFileName.Add(idx, readableFileName);
                    idx++;
                }
            }
            // SYNC ASSERTIONS
            var comment = new CommentDto { Content = PrepareAssertionLogs(indexVsReadableFileName, orchDetails.Item2, tmTestCaseLog) };
            // The assertion table is posted as a comment on the test run rather than on the test
            // log, even when no screenshots were uploaded.
            await client.AddCommentToTestRun(qTestProjectId, testRunId, comment);
        }

        private string PrepareAssertionLogs(
            IDictionary<int, string> indexVsReadableFileName,
            IEnumerable<TestCaseAssertionDto> assertions,
            TestCaseLogDto tmTestCaseLog)
        {
            // With no assertions the comment content is empty and no variation header is written.
            if (!assertions.Any()) return string.Empty;

            // A variation id that is non-empty after trimming marks a data-driven run, which gets
            // a header line naming it.
            bool IsDataVariationEnabled = !string.IsNullOrWhiteSpace(tmTestCaseLog.VariationId);
            var logBuilder = new StringBuilder();

            if (IsDataVariationEnabled)
            {
                // The log's Result is formatted with the general "G" specifier after the variation
                // id.
                logBuilder.AppendLine($"Data Variation ID: {tmTestCaseLog.VariationId} - {tmTestCaseLog.Result:G}");
            }

            if (assertions.Any())
            {
                // Create a table and add it to comment
                logBuilder.AppendLine($"|Date|Message|Result|");

                // [Column1] : The date/time when assertion was triggered
                // [Column2] : Assertion detail and screenshot path
                // [Column3] : Assertion result
                int screenshotcount = 1;
                foreach (var assertion in assertions)
                {
                    // screenshotcount advances only for assertions that have a screenshot, so
                    // assertions [none, with, with] take files 1 and 2 from the dictionary.
                    string row = BuildTableRow(tmTestCaseLog, assertion, assertion.HasScreenshot ? indexVsReadableFileName[screenshotcount++] : null);
                    logBuilder.AppendLine(row);
                }
            }

            // A trailing blank line ends the comment after the last row.
            logBuilder.AppendLine();
            return logBuilder.ToString();
        }

        /// <summary>
        /// readableFileName is only used when the assertion has a screenshot, so callers may pass
        /// null otherwise.
        /// </summary>
        private static string BuildTableRow(TestCaseLogDto tmTestCaseLog, TestCaseAssertionDto assertion, string? readableFileName = null)
        {
            // Add assertions as tables with Pass or fail in one column, with assertion message, payload, screenshots path included in that row itself
            string executionEnd = tmTestCaseLog.ExecutionEnd.HasValue ? tmTestCaseLog.ExecutionEnd.Value.ToString("MM/dd/yyyy HH:mm:ss") : string.Empty;
            string result = assertion.Succeeded ? "Success" : "Failed";
            string screenshotIdHint = assertion.HasScreenshot ? " [Screenshot ID: " + readableFileName + "]" : string.Empty;

            // DATE/Time   Message - Payload [Screenshot Path]
            string row = $"|{executionEnd}|{assertion.Message} - {assertion.Payload}{screenshotIdHint}|{result}|";
            return row;
        }
    }
}
