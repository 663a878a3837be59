using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using Xunit;

namespace Enterprise.Tests.P254;

public class ExecutionsTests
{
    private static async Task<(Guid Project, Guid TestSet, Guid[] TestCases)> TestSetWithCases(TestManagementHost host, int count)
    {
        var project = await host.AddProject("PAY");
        var testCases = new Guid[count];
        for (var i = 0; i < count; i++)
        {
            testCases[i] = (await host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = "Case " + i })).Id;
        }
        var testSet = (await host.Get<ITestSetService>().CreateAsync(new CreateTestSet { ProjectId = project, Name = "Smoke" })).Id;
        if (count > 0)
        {
            await host.Get<ITestSetService>().AssignTestCaseAsync(new AssignTestCasesToTestSet { TestSetId = testSet, TestCaseIds = testCases });
        }
        return (project, testSet, testCases);
    }

    [Fact]
    public async Task A_manual_run_of_a_test_set_logs_each_assigned_case_and_counts_the_results_given()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var (_, testSet, testCases) = await TestSetWithCases(host, 2);
        Assert.Equal(testCases.OrderBy(id => id), (await host.Get<ITestSetService>().GetAssignedTestCaseIdsAsync(testSet)).OrderBy(id => id));
        var facade = host.Get<ITestExecutionFacade>();

        var execution = await host.Get<ITestSetService>().StartExecuteAsync(new ExecuteTestSet { Id = testSet });
        await facade.StartTestCaseExecutionAsync(new StartTestCaseExecution { TestExecutionId = execution.Id, TestCaseId = testCases[0] });
        await facade.FinishTestCaseExecutionAsync(new FinishTestCaseExecution { TestExecutionId = execution.Id, TestCaseId = testCases[0], Result = Result.Passed, TestStepLogs = Array.Empty<TestStepLogDto>() });
        await facade.FinishTestExecutionAsync(new FinishTestExecution { Id = execution.Id });

        var logs = (await host.Get<UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces.ITestCaseLogService>().GetTestCaseLogsWithTestCase(execution.Id)).ToList();
        Assert.Equal(testCases.OrderBy(id => id), logs.Select(l => l.TestCaseId).OrderBy(id => id));
        var stats = await host.Get<ITestExecutionService>().GetByIdWithStatsAsync(execution.Id);
        Assert.Equal(ExecutionType.Manual, stats.ExecutionType);
        Assert.NotNull(stats.ExecutionStart);
        Assert.NotNull(stats.ExecutionFinished);
        Assert.Equal((1, 0, 1), (stats.Passed, stats.Failed, stats.None));
    }

    [Fact]
    public async Task A_test_set_without_test_cases_does_not_run_and_an_execution_not_started_does_not_finish()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var (project, emptySet, _) = await TestSetWithCases(host, 0);
        var testCase = (await host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = "Case" })).Id;
        var execution = await host.Get<ITestExecutionFacade>().CreateTestExecutionAsync(new CreateTestExecution { ProjectId = project, Name = "By hand", TestCaseIds = new[] { testCase } });

        await Assert.ThrowsAsync<CustomInvalidOperationException>(() => host.Get<ITestSetService>().StartExecuteAsync(new ExecuteTestSet { Id = emptySet }));
        await Assert.ThrowsAsync<CustomInvalidOperationException>(() => host.Get<ITestExecutionFacade>().FinishTestExecutionAsync(new FinishTestExecution { Id = execution.Id }));
    }
}
