/*
 * Gives the connector read access to core test management data through service proxies: it fetches
 * one test execution by id, and the test case logs of an execution limited to given test cases.
 * Each method reads the proxy's Service when it is called and returns that service's task without
 * awaiting it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.Qtest.Connector.Services.Impl;

public class TestManagerExecutionFacade : ITestManagerExecutionFacade
{
    private readonly IServiceProxy<ITestCaseLogQueryService> _coreTestCaseLogService;
    private readonly IServiceProxy<ITestExecutionQueryService> _coreTestExecutionService;

    public TestManagerExecutionFacade(IServiceProxy<ITestCaseLogQueryService> coreTestCaseLogService, IServiceProxy<ITestExecutionQueryService> coreTestExecutionService)
    {
        _coreTestCaseLogService = coreTestCaseLogService;
        _coreTestExecutionService = coreTestExecutionService;
    }

    /// <summary>
    /// The core service's task is returned as is, so the caller sees its result or its failure when
    /// awaiting.
    /// </summary>
    public Task<TestExecutionDto> GetTestExecutionByIdAsync(Guid testExecutionId) =>
        _coreTestExecutionService.Service.GetByIdAsync(testExecutionId);

    /// <summary>
    /// Only the logs of the listed test case ids within this execution are requested.
    /// </summary>
    public Task<IEnumerable<TestCaseLogDto>> GetTestCaseLogsInTestExecutionForTestCasesAsync(Guid testExecutionId, IEnumerable<Guid> testCaseIds) =>
        _coreTestCaseLogService.Service.GetAllByExecutionIdForTestCasesAsync(testExecutionId, testCaseIds);
}
