/*
 * Gathers test results for an insights request and records a per-test-case outcome in the request
 * context. It fetches every matching test execution and skips running ones. For each remaining
 * execution it loads its test case logs and splits them into automated and manual. A log that
 * failed or has an error is analysed by sending its error-level robot logs or failing step logs to
 * the language model. When no such logs exist, a default error record is used instead. Every
 * processed log, passed or not, is stored in the context, and an execution status update is
 * awaited after each one.
 */
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;
using UiPath.TestManagementHub.Reporting.Abstractions.BackgroundTasks;
using System.Threading.Tasks;
using System.Collections.Generic;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using LogLevel = UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs.LogLevel;
using Result = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.Result;
using TestExecutionDto = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.TestExecutionDto;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Common.Helper;
using System;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Services;
using UiPath.TestManagementHub.AISolutions.Abstractions.Prompts;

namespace UiPath.TestManagementHub.Reporting.Insights.Impl.InsightsRequestHandlers.TestResults
{
    /// <summary>
    /// T is the concrete handler type, which gives the base class typed access to the logger and
    /// services.
    /// </summary>
    public abstract class TestResultsInsightsRequestHandlerBase<T> : InsightsRequestHandlerBase<T>
        where T : class, IInsightsRequestHandler<T>
    {
        protected TestResultsInsightsRequestHandlerBase(InsightsRequestUtilities<T> insightsReportUtilities) : base(insightsReportUtilities) { }

        #region Processing


        /// <summary>
        /// Entry point for derived handlers; it writes its paging and order settings into the
        /// caller's request filter object before querying.
        /// </summary>
        protected async Task ProcessTestExecutionsAsync(InsightsRequestApiDto request, InsightsRequestContext context)
        {
            var testExecutionService = ServiceProvider.GetRequiredService<ITestExecutionService>();

            // Skip 0 with Top int.MaxValue asks for every matching execution in one page, and Id
            // ASC keeps the processing order stable from run to run.
            request.RequestOptions.TestExecutionsFilter.Skip = 0;
            request.RequestOptions.TestExecutionsFilter.Top = int.MaxValue;
            request.RequestOptions.TestExecutionsFilter.OrderBy = "Id ASC";

            var filteredTestExecutions = await testExecutionService.GetFilteredTestExecutionsAsync(request.RequestOptions.TestExecutionsFilter);

            await ProcessTestExecutionsInternalAsync(request, context, filteredTestExecutions.Items);
        }

        private async Task ProcessTestExecutionsInternalAsync(InsightsRequestApiDto request, InsightsRequestContext context, IEnumerable<TestExecutionDto> testExecutions)
        {
            // Executions still running are excluded, so only finished runs contribute results.
            foreach (TestExecutionDto testExecution in testExecutions.Where(execution => execution.Status != TestExecutionStatus.Running))
            {
                var testCaseLogService = ServiceProvider.GetRequiredService<ITestCaseLogService>();
                // Asks for logs with result Passed, Failed or None, with no paging and without the
                // failed-only or has-test-case restrictions.
                var requestModel = new TestCaseLogsRequestModel
                {
                    OrderBy = "Id ASC",
                    Results = new[] { Result.Passed, Result.Failed, Result.None },
                    Skip = 0,
                    Top = int.MaxValue,
                    HasTestCase = false,
                    OnlyFailed = false
                };
                var testCaseLogs = await testCaseLogService.GetByExecutionIdAsync(testExecution.Id, requestModel);
                // A log must have both start and end times; for example, a log with a start but no
                // end is dropped and never reaches the context.
                var testCaseLogsToProcess = testCaseLogs.Items.Where(tcLog => tcLog.ExecutionStart.HasValue && tcLog.ExecutionEnd.HasValue);

                await ProcessTestCaseLogsAsync(request, context, testExecution, Mapper.Map<IEnumerable<TestCaseLogDto>>(testCaseLogsToProcess));
            }
        }

        private async Task ProcessTestCaseLogsAsync(InsightsRequestApiDto request, InsightsRequestContext context, TestExecutionDto testExecution, IEnumerable<TestCaseLogDto> testCaseLogs)
        {
            // Logs whose execution type is neither Automated nor Manual are not processed.
            var automatedTestCaseLogs = testCaseLogs.Where(tcLog => tcLog.ExecutionType == ExecutionType.Automated);
            var manualTestCaseLogs = testCaseLogs.Where(tcLog => tcLog.ExecutionType == ExecutionType.Manual);

            // All automated logs of an execution are handled before any of its manual logs.
            await ProcessAutomatedTestCaseLogsAsync(request, context, testExecution, automatedTestCaseLogs);
            await ProcessManualTestCaseLogsAsync(request, context, testExecution, manualTestCaseLogs);
        }

        private async Task ProcessAutomatedTestCaseLogsAsync(InsightsRequestApiDto request, InsightsRequestContext context, TestExecutionDto testExecution, IEnumerable<TestCaseLogDto> testCaseLogs)
        {
            foreach (var testCaseLog in testCaseLogs)
            {
                await ProcessAutomatedTestCaseLogAsync(context, testExecution, testCaseLog);
                // Awaited after each single log, before the next one starts, rather than once per
                // batch.
                await UpdateExecutionStatusAsync(request);
            }
        }

        private async Task ProcessManualTestCaseLogsAsync(InsightsRequestApiDto request, InsightsRequestContext context, TestExecutionDto testExecution, IEnumerable<TestCaseLogDto> testCaseLogs)
        {
            foreach (var testCaseLog in testCaseLogs)
            {
                await ProcessManualTestCaseLogAsync(testExecution, testCaseLog, context);
                await UpdateExecutionStatusAsync(request);
            }
        }

        private async Task ProcessAutomatedTestCaseLogAsync(InsightsRequestContext context, TestExecutionDto testExecution, TestCaseLogDto testCaseLog)
        {
            TestCaseLogErrorDto response = null;
            // Only failed or errored logs are analysed; a passed log without error is still
            // recorded, but with a null error record.
            if (testCaseLog.Result == Result.Failed || testCaseLog.HasError)
            {
                response = await ProcessAutomatedTestCaseLogInternalAsync(testExecution, testCaseLog);
            }
            SetTestCaseResultInContext(context, testExecution, testCaseLog, response);
        }

        private async Task<TestCaseLogErrorDto> ProcessAutomatedTestCaseLogInternalAsync(TestExecutionDto testExecution, TestCaseLogDto testCaseLog)
        {
            var robotLogs = await GetRobotLogs(testCaseLog);
            // Only Error and Fatal entries are kept, sorted oldest first, so index 0 is the
            // earliest error.
            var robotLogsToConsider = robotLogs.Where(robotLog => robotLog.Level == LogLevel.Error || robotLog.Level == LogLevel.Fatal)
                                               .OrderBy(robotLog => robotLog.TimeStamp)
                                               .ToList();
            TestCaseLogErrorDto response;
            if (robotLogsToConsider.Any())
            {
                var options = new AutomatedTestCaseRobotLogsAnalysisPromptOptions(robotLogsToConsider);
                // The model name comes from configuration, and the reply is deserialised straight
                // into TestCaseLogErrorDto.
                response = await LlmGatewayService.InvokeOpenAIApiAsync<TestCaseLogErrorDto>(InsightsConfiguration.AIModelName, options);

                // Overwrites the identifying fields of the model's reply with the real execution
                // and log ids.
                SetTestCaseLogErrorResponseProperties(response, testExecution, testCaseLog);
                // The robot name is taken from the earliest error entry.
                response.RobotName = robotLogsToConsider[0].RobotName;
            }
            else
            {
                // Used when fetching failed or returned no error-level entries, so a failed test
                // still gets an error record.
                response = TestCaseLogErrorDto.GetDefaultTestCaseLogError(testExecution, testCaseLog);
            }
            return response;
        }

        private async Task ProcessManualTestCaseLogAsync(TestExecutionDto testExecution, TestCaseLogDto testCaseLog, InsightsRequestContext context)
        {
            TestCaseLogErrorDto response = null;
            if (testCaseLog.Result == Result.Failed || testCaseLog.HasError)
            {
                response = await ProcessManualTestCaseLogInternalAsync(testExecution, testCaseLog);
            }
            SetTestCaseResultInContext(context, testExecution, testCaseLog, response);
        }

        private async Task<TestCaseLogErrorDto> ProcessManualTestCaseLogInternalAsync(TestExecutionDto testExecution, TestCaseLogDto testCaseLog)
        {
            var testStepLogs = await GetTestStepLogsAsync(testCaseLog);
            // Step logs are kept in the service's order; unlike robot logs they are not sorted,
            // and no robot name is set.
            var logsToConsider = testStepLogs.Where(tsLog => tsLog.HasError || tsLog.Result == Result.Failed).ToList();

            TestCaseLogErrorDto response;
            if (logsToConsider.Any())
            {
                var options = new ManualTestCaseTestStepLogsAnalysisPromptOptions(logsToConsider);
                response = await LlmGatewayService.InvokeOpenAIApiAsync<TestCaseLogErrorDto>(InsightsConfiguration.AIModelName, options);

                SetTestCaseLogErrorResponseProperties(response, testExecution, testCaseLog);
            }
            else
            {
                response = TestCaseLogErrorDto.GetDefaultTestCaseLogError(testExecution, testCaseLog);
            }
            return response;
        }

        private static void SetTestCaseLogErrorResponseProperties(TestCaseLogErrorDto response, TestExecutionDto testExecution, TestCaseLogDto testCaseLog)
        {
            response.ExecutionType = testCaseLog.ExecutionType;
            response.TestCaseId = testCaseLog.TestCaseId;
            response.TestCaseLogId = testCaseLog.Id;
            response.TestExecutionId = testExecution.Id;
            // Requires the execution to have a TestSetId; if it is null, .Value throws
            // InvalidOperationException.
            response.TestSetId = testExecution.TestSetId!.Value;
        }

        private static void SetTestCaseResultInContext(InsightsRequestContext context, TestExecutionDto testExecution, TestCaseLogDto testCaseLog, TestCaseLogErrorDto testCaseLogError)
        {
            context.SetTestCaseExecutionData(testExecution, testCaseLog, testCaseLogError);
        }

        #endregion

        #region Fetching Data

        /// <summary>
        /// Starts from an empty sequence, so when all retries fail the caller sees no logs and
        /// falls back to the default error record.
        /// </summary>
        private async Task<IEnumerable<RobotLogDto>> GetRobotLogs(TestCaseLogDto testCaseLog)
        {
            IEnumerable<RobotLogDto> robotLogs = Enumerable.Empty<RobotLogDto>();
            var orchestratorSharedService = ServiceProvider.GetRequiredService<IOrchestratorSharedService>();

            try
            {
                await Retry.IfThrowsAsync(async () =>
                {
                    // VariationId?.Trim passes null through unchanged and strips surrounding
                    // whitespace otherwise.
                    robotLogs = await orchestratorSharedService.GetRobotLogsByTestCaseLogAsync<RobotLogDto>(testCaseLog.TestCaseId, testCaseLog.TestExecutionId, testCaseLog.VariationId?.Trim());
                }, Logger);
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so one log's fetch failure does not stop
                // the rest of the request.
                Logger.LogError(e, "Error in fetching robot logs for TestCaseLog with Id: {Id}.", testCaseLog.Id);
            }
            return robotLogs;
        }

        /// <summary>
        /// Mirrors GetRobotLogs: retried, logged on failure, and empty by default so that a manual
        /// log falls back to the default error.
        /// </summary>
        private async Task<IEnumerable<TestStepLogDto>> GetTestStepLogsAsync(TestCaseLogDto testCaseLog)
        {
            IEnumerable<TestStepLogDto> testStepLogs = Enumerable.Empty<TestStepLogDto>();
            var testStepLogService = ServiceProvider.GetRequiredService<ITestStepLogService>();
            try
            {
                await Retry.IfThrowsAsync(async () =>
                {
                    testStepLogs = await testStepLogService.GetByTestCaseLogId(testCaseLog.Id);
                }, Logger);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Error in fetching Test Step Logs for TestCaseLog with Id: {Id}.", testCaseLog.Id);
            }
            return testStepLogs;
        }

        #endregion

    }
}
