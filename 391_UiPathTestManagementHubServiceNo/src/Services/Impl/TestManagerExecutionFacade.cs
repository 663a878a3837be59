/*
 * Gives the connector a narrow view of Test Manager executions and test case logs. Each call is
 * forwarded to the Service of an injected proxy, without changing the arguments or results.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Services.Impl;

public class TestManagerExecutionFacade: ITestManagerExecutionFacade
{
    private readonly IServiceProxy<ITestCaseLogQueryService> _coreTestCaseLogService;
    private readonly IServiceProxy<ITestExecutionQueryService> _coreTestExecutionService;

    public TestManagerExecutionFacade(IServiceProxy<ITestCaseLogQueryService> coreTestCaseLogService,
        IServiceProxy<ITestExecutionQueryService> coreTestExecutionService)
    {
        // Null proxies fail at construction rather than on the first call.
        _coreTestCaseLogService = coreTestCaseLogService ?? throw new ArgumentNullException(nameof(coreTestCaseLogService));
        _coreTestExecutionService = coreTestExecutionService ?? throw new ArgumentNullException(nameof(coreTestExecutionService));
    }

    /// <summary>
    /// Returns whatever GetByIdAsync yields, including for an unknown id.
    /// </summary>
    public async Task<TestExecutionDto> GetTestExecutionByIdAsync(Guid testExecutionId)
    {
        return await _coreTestExecutionService.Service.GetByIdAsync(testExecutionId);
    }

    /// <summary>
    /// testCaseIds and ignoreVariations pass through unchanged and unchecked. How they filter the
    /// logs is decided by GetAllByExecutionIdForTestCasesAsync.
    /// </summary>
    public async Task<IEnumerable<TestCaseLogDto>> GetTestCaseLogsInTestExecutionForTestCasesAsync(Guid testExecutionId, IEnumerable<Guid> testCaseIds,
    IEnumerable<TestCaseLogDto> ignoreVariations)
    {
        return await _coreTestCaseLogService.Service.GetAllByExecutionIdForTestCasesAsync(testExecutionId, testCaseIds, ignoreVariations);
    }
}
