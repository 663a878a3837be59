/*
 * Gives the connector a narrow view of core test-management data. Two methods fetch a test
 * execution, or the logs of chosen test cases within one execution, by forwarding to service
 * proxies. GetTestCaseLogStats performs no I/O. It folds a set of logs, such as those the log
 * query returns, into a single start time, end time and result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Services.Impl
{
    public class TestManagerExecutionFacade : ITestManagerExecutionFacade
    {
        /// <summary>
        /// Both proxies are non-null after construction; each call reads .Service at call time
        /// rather than caching it.
        /// </summary>
        private readonly IServiceProxy<ITestCaseLogQueryService> _coreTestCaseLogService;
        private readonly IServiceProxy<ITestExecutionQueryService> _coreTestExecutionService;

        public TestManagerExecutionFacade(IServiceProxy<ITestCaseLogQueryService> coreTestCaseLogService,
                                          IServiceProxy<ITestExecutionQueryService> coreTestExecutionService)
        {
            _coreTestCaseLogService = coreTestCaseLogService
                ?? throw new ArgumentNullException(nameof(coreTestCaseLogService));
            _coreTestExecutionService = coreTestExecutionService
                ?? throw new ArgumentNullException(nameof(coreTestExecutionService));
        }

        public async Task<TestExecutionDto> GetTestExecutionByIdAsync(Guid testExecutionId)
        {
            return await _coreTestExecutionService.Service.GetByIdAsync(testExecutionId);
        }

        public async Task<IEnumerable<TestCaseLogDto>> GetTestCaseLogsInTestExecutionForTestCasesAsync(
            Guid testExecutionId, IEnumerable<Guid> testCaseIds)
        {
            return await _coreTestCaseLogService.Service
                .GetAllByExecutionIdForTestCasesAsync(testExecutionId, testCaseIds);
        }

        /// <summary>
        /// With data variations the logs are aggregated: earliest start, latest end, and the
        /// highest Result in its default ordering. For example, starts 10:00 and 09:30 with ends
        /// 10:05 and 10:20 give start 09:30 and end 10:20. Without data variations exactly one log
        /// is expected, and its values are copied unchanged.
        /// </summary>
        public TestCaseLogStatsDto GetTestCaseLogStats(bool hasDataVariation, IEnumerable<TestCaseLogDto> testCaseLogs)
        {
            // The logs are materialized once because the branches below enumerate them up to three
            // times.
            var testCaseLogsArray = testCaseLogs.ToArray();
            var testExecutionTestCaseLogStats = new TestCaseLogStatsDto();
            if (hasDataVariation)
            {
                // Logs without a start are skipped; if no log has one, FirstOrDefault leaves
                // ExecutionStart null.
                testExecutionTestCaseLogStats.ExecutionStart = testCaseLogsArray
                    .Where(tcl => tcl.ExecutionStart.HasValue)
                    .Select(tcl => tcl.ExecutionStart)
                    .OrderBy(tcl => tcl.Value)
                    .FirstOrDefault();
                testExecutionTestCaseLogStats.ExecutionEnd = testCaseLogsArray
                    .Where(tcl => tcl.ExecutionEnd.HasValue)
                    .Select(tcl => tcl.ExecutionEnd)
                    .OrderByDescending(tcl => tcl.Value)
                    .FirstOrDefault();
                // If the logs are empty, FirstOrDefault yields the default value of Result's type.
                testExecutionTestCaseLogStats.Result = testCaseLogsArray
                    .Select(tcl => tcl.Result)
                    .OrderByDescending(result => result)
                    .FirstOrDefault();
            }
            else
            {
                // Single throws InvalidOperationException when there are no logs or more than one.
                var singleTestCaseLog = testCaseLogsArray.Single();
                testExecutionTestCaseLogStats.ExecutionStart = singleTestCaseLog.ExecutionStart;
                testExecutionTestCaseLogStats.ExecutionEnd = singleTestCaseLog.ExecutionEnd;
                testExecutionTestCaseLogStats.Result = singleTestCaseLog.Result;
            }

            return testExecutionTestCaseLogStats;
        }
    }
}
