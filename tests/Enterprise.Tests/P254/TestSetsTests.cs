using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Services;
using Xunit;

namespace Enterprise.Tests.P254;

public class TestSetsTests
{
    private static async Task<(Guid Project, Guid TestSet, Guid[] TestCases)> TestSetWithCases(TestManagementHost host)
    {
        var project = await host.AddProject("PAY");
        var testCases = new[]
        {
            (await host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = "Login" })).Id,
            (await host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = "Logout" })).Id,
        };
        var testSet = (await host.Get<ITestSetService>().CreateAsync(new CreateTestSet { ProjectId = project, Name = "Smoke", Description = "daily", EnableCoverage = true })).Id;
        await host.Get<ITestSetService>().AssignTestCaseAsync(new AssignTestCasesToTestSet { TestSetId = testSet, TestCaseIds = testCases });
        return (project, testSet, testCases);
    }

    [Fact]
    public async Task A_test_set_is_renamed_and_a_deleted_one_is_gone_with_its_assignments()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var (_, testSet, _) = await TestSetWithCases(host);
        var testSets = host.Get<ITestSetService>();

        var updated = await testSets.UpdateAsync(new UpdateTestSet { Id = testSet, Name = "Regression", Description = "nightly" });
        Assert.Equal(("Regression", "nightly"), (updated.Name, updated.Description));
        Assert.Equal("Regression", (await testSets.GetByIdAsync(testSet)).Name);

        await testSets.DeleteAsync(new DeleteTestSet { Id = testSet });
        Assert.Empty(await testSets.GetAssignedTestCaseIdsAsync(testSet));
        Assert.Null(await testSets.GetByIdAsync(testSet));
    }

    [Fact]
    public async Task A_bulk_delete_counts_the_sets_it_could_not_delete_and_refuses_more_than_the_limit()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var (_, testSet, _) = await TestSetWithCases(host);
        var testSets = host.Get<ITestSetService>();

        var result = await testSets.BulkDeleteAsync(new BulkDeleteRequestDto { Ids = new[] { testSet, Guid.NewGuid() } });
        Assert.Equal((1, 1), (result.Passed, result.Failed));
        await Assert.ThrowsAsync<CustomInvalidOperationException>(() => testSets.BulkDeleteAsync(new BulkDeleteRequestDto { Ids = Enumerable.Range(0, 4).Select(_ => Guid.NewGuid()).ToArray() }));
    }

    /// <summary>
    /// Clones the test set as "Smoke copy" through the program's background task handler.
    /// </summary>
    private static async Task<TestSetDto> Clone(TestManagementHost host, Guid project, Guid testSet, CloneTestSetBackgroundTaskArgs includes)
    {
        await ActivatorUtilities.CreateInstance<CloneTestSetBackgroundTaskHandler>(host.Provider).ExecuteAsync(new CloneBackgroundTaskArgs<CloneTestSetBackgroundTaskArgs>
        {
            Name = "Smoke copy", SourceId = testSet, ProjectId = project, TenantId = TestManagementHost.Tenant, Includes = includes
        }, null);

        return (await host.Get<ITestSetService>().GetAllAsync()).Single(t => t.Name == "Smoke copy");
    }

    [Fact]
    public async Task A_cloned_test_set_takes_the_description_coverage_assignments_and_asked_for_labels_of_its_source()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var (project, testSet, testCases) = await TestSetWithCases(host);
        await host.Get<IObjectLabelService>().CreateMultipleLabelsForObjectAsync(new CreateMultipleObjectLabels { ObjectId = testSet, ObjectType = ObjectType.TestSet, ProjectId = project, Labels = new[] { "ui" } });
        var copy = await Clone(host, project, testSet, new CloneTestSetBackgroundTaskArgs { Labels = true });
        Assert.Equal(("daily", true), (copy.Description, copy.EnableCoverage));
        Assert.Equal(testCases.OrderBy(id => id), (await host.Get<ITestSetService>().GetAssignedTestCaseIdsAsync(copy.Id)).OrderBy(id => id));
        Assert.Equal("ui", Assert.Single(await host.Get<IObjectLabelService>().GetLabelsByObjectIdAsync(copy.Id)).Name);
    }

    [Fact]
    public async Task A_cloned_test_set_takes_the_custom_field_values_of_its_source()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var (project, testSet, _) = await TestSetWithCases(host);
        await host.Get<ICustomFieldValueService>().CreateAsync(new CreateCustomFieldValue { ObjectId = testSet, ObjectType = ObjectType.TestSet, Name = "Owner", Value = "QA" });
        var copy = await Clone(host, project, testSet, new CloneTestSetBackgroundTaskArgs());
        var value = Assert.Single(await host.Get<ICustomFieldValueService>().GetCustomFieldValues(copy.Id));
        Assert.Equal(("Owner", "QA"), (value.Name, value.Value));
    }

    [Fact]
    public async Task A_result_override_of_a_logged_case_is_changed_found_by_its_log_and_deleted_by_it()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var (_, testSet, _) = await TestSetWithCases(host);
        var execution = await host.Get<ITestSetService>().StartExecuteAsync(new ExecuteTestSet { Id = testSet });
        var log = (await host.Get<UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces.ITestCaseLogService>().GetTestCaseLogsWithTestCase(execution.Id)).First();
        var overrides = host.Get<IOverrideTestResultService>();

        var created = await overrides.CreateAsync(new CreateTestResultOverride { TestCaseLogId = log.Id, CurrentResult = Result.Failed, Reason = "flaky" });
        await overrides.UpdateAsync(new UpdateTestResultOverride { Id = created.Id, TestCaseLogId = log.Id, CurrentResult = Result.Passed, Reason = "rerun" });
        var found = await overrides.GetByTestCaseLogIdAsync(log.Id);
        Assert.Equal((created.Id, Result.Passed, "rerun"), (found.Id, found.CurrentResult, found.Reason));

        await overrides.DeleteByTestCaseLogIdAsync(log.Id);
        await overrides.DeleteByTestCaseLogIdAsync(log.Id);
        Assert.Null(await overrides.GetByTestCaseLogIdAsync(log.Id, throwNotFound: false));
        await Assert.ThrowsAsync<CustomNotFoundException>(() => overrides.GetByTestCaseLogIdAsync(log.Id));
    }
}
