using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Services;

/// <summary>
/// Reads executions and their test case logs from Test Manager (TestManagerExecutionFacade).
/// </summary>
public interface ITestManagerExecutionFacade
{
    Task<TestExecutionDto> GetTestExecutionByIdAsync(Guid testExecutionId);

    Task<IEnumerable<TestCaseLogDto>> GetTestCaseLogsInTestExecutionForTestCasesAsync(Guid testExecutionId, IEnumerable<Guid> testCaseIds);

    TestCaseLogStatsDto GetTestCaseLogStats(bool hasDataVariation, IEnumerable<TestCaseLogDto> testCaseLogs);
}
