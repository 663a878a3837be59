using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Handlers;
using UiPath.TestManagementHub.TestManagement.ProcessManagers;
using UiPath.TestManagementHub.TestManagement.Services;
using Xunit;

namespace Enterprise.Tests.P254;

/// <summary>
/// The module's message handlers, made as the program's container makes them and handed a
/// message as the bus hands it on.
/// </summary>
public class HandlersTests
{
    private static T Handler<T>(TestManagementHost host) => ActivatorUtilities.CreateInstance<T>(host.Provider);

    private static async Task<(Guid Project, Guid TestCase)> TestCase(TestManagementHost host)
    {
        var project = await host.AddProject("PAY");
        return (project, (await host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = "Pay by card" })).Id);
    }

    [Fact]
    public async Task Labels_sent_for_a_test_case_are_put_on_it_and_an_empty_list_adds_none()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var (project, testCase) = await TestCase(host);
        var handler = Handler<CreateTestCaseLabelsProcessManager>(host);

        await handler.Handle(new CreateTestCaseLabels { TestCaseId = testCase, ProjectId = project, Labels = Array.Empty<string>() });
        Assert.Empty(await host.Get<IObjectLabelService>().GetLabelsByObjectIdAsync(testCase));
        await handler.Handle(new CreateTestCaseLabels { TestCaseId = testCase, ProjectId = project, Labels = new[] { "smoke", "card" } });

        Assert.Equal(new[] { "card", "smoke" }, (await host.Get<IObjectLabelService>().GetLabelsByObjectIdAsync(testCase)).Select(l => l.Name).OrderBy(n => n));
    }

    [Fact]
    public async Task A_new_assignment_list_for_a_test_set_replaces_the_old_one()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var (project, first) = await TestCase(host);
        var second = (await host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = "Pay by cash" })).Id;
        var testSet = (await host.Get<ITestSetService>().CreateAsync(new CreateTestSet { ProjectId = project, Name = "Smoke" })).Id;
        await host.Get<ITestSetService>().AssignTestCaseAsync(new AssignTestCasesToTestSet { TestSetId = testSet, TestCaseIds = new[] { first } });

        await Handler<TestSetTestCaseProcessManager>(host).Handle(new UpdateAssignedTestCasesOnTestSet { TestSetId = testSet, TestCaseIds = new[] { second } });

        Assert.Equal(new[] { second }, await host.Get<ITestSetService>().GetAssignedTestCaseIdsAsync(testSet));
    }

    [Fact]
    public async Task A_test_set_created_in_a_connected_tool_is_created_in_its_project()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var external = Guid.NewGuid();

        await Handler<ExternalTestSetHandler>(host).Handle(new ExternalTestSetCreated { ProjectId = project, Name = "Regression", Source = Source.ThirdParty, ExternalTestSetId = external });

        var testSet = Assert.Single(await host.Get<ITestSetService>().GetAllAsync());
        Assert.Equal(("Regression", project, "PAY:1"), (testSet.Name, testSet.ProjectId, testSet.ObjKey));
    }

    [Fact]
    public async Task An_execution_finishes_once_the_last_of_its_test_case_logs_has_finished()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var (project, first) = await TestCase(host);
        var second = (await host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = "Pay by cash" })).Id;
        var testSet = (await host.Get<ITestSetService>().CreateAsync(new CreateTestSet { ProjectId = project, Name = "Smoke" })).Id;
        await host.Get<ITestSetService>().AssignTestCaseAsync(new AssignTestCasesToTestSet { TestSetId = testSet, TestCaseIds = new[] { first, second } });
        var facade = host.Get<ITestExecutionFacade>();
        var execution = await host.Get<ITestSetService>().StartExecuteAsync(new ExecuteTestSet { Id = testSet });
        var handler = Handler<FinishExecutionHandler>(host);
        async Task Finish(Guid testCase)
        {
            await facade.StartTestCaseExecutionAsync(new StartTestCaseExecution { TestExecutionId = execution.Id, TestCaseId = testCase });
            await facade.FinishTestCaseExecutionAsync(new FinishTestCaseExecution { TestExecutionId = execution.Id, TestCaseId = testCase, Result = Result.Passed, TestStepLogs = Array.Empty<TestStepLogDto>() });
            await handler.Handle(new TestCaseExecutionFinished { TestExecutionId = execution.Id, TestCaseId = testCase, Result = Result.Passed });
        }

        await Finish(first);
        Assert.Null((await host.Get<ITestExecutionService>().GetByIdAsync(execution.Id)).ExecutionFinished);
        await Finish(second);

        Assert.NotNull((await host.Get<ITestExecutionService>().GetByIdAsync(execution.Id)).ExecutionFinished);
    }
}
