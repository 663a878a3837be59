using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Enterprise.Tests.P444;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Services;
using Xunit;
using ITestCaseLogService = UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces.ITestCaseLogService;

namespace Enterprise.Tests.P254;

/// <summary>
/// The module's background jobs, each run by the handler that its scheduler setup registers,
/// as the task service runs it for a queued task of the tenant.
/// </summary>
public class BackgroundTasksTests
{
    private static readonly CoreBackgroundTask Task = new CoreBackgroundTaskInternal { TenantId = TestManagementHost.Tenant };

    /// <summary>
    /// A host whose attachment module (another module) records the objects whose attachments, and
    /// assertion attachments, it deletes.
    /// </summary>
    private static TestManagementHost HostRecordingAttachmentDeletes(List<Guid> deleted, List<Guid> assertionsDeleted = null) => new((services, _) => services
        .AddSingleton(Recording<IAttachmentService>(deleted))
        .AddSingleton(Recording<IAssertionAttachmentService>(assertionsDeleted ?? new List<Guid>())));

    private static T Recording<T>(List<Guid> deleted) => AttachmentTestHost.Fake<T>((method, args) =>
    {
        Assert.Equal(nameof(IAttachmentService.BulkDeleteByObjectIdsAsync), method.Name);
        deleted.AddRange((IEnumerable<Guid>)args[0]);
        return System.Threading.Tasks.Task.CompletedTask;
    });

    [Fact]
    public async Task A_cloned_test_case_takes_the_description_steps_and_asked_for_labels_and_requirements_of_its_source()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var source = (await host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = "Pay by card", Description = "with a visa" })).Id;
        using (host.Request(project))
        {
            await host.Get<ITestStepService>().CreateAllAsync(source, new[] { new CreateTestStep { Description = "open" }, new CreateTestStep { Description = "pay" } });
        }
        await host.Get<IObjectLabelService>().CreateMultipleLabelsForObjectAsync(new CreateMultipleObjectLabels { ObjectId = source, ObjectType = ObjectType.TestCase, ProjectId = project, Labels = new[] { "ui" } });
        var requirement = (await host.Get<IRequirementService>().CreateAsync(new CreateRequirement { ProjectId = project, Name = "Refunds" })).Id;
        await host.Get<IRequirementService>().AssignTestCaseAsync(new AssignTestCasesToRequirement { RequirementId = requirement, TestCaseIds = new[] { source } });

        await host.Get<CloneTestCaseBackgroundTaskHandler>().ExecuteAsync(new CloneBackgroundTaskArgs<TestCase>
        {
            Name = "Pay by card copy", SourceId = source, ProjectId = project, TenantId = TestManagementHost.Tenant,
            Includes = new TestCase { Labels = true, AssignmentToRequirements = true }
        }, Task);

        var copy = (await host.Get<ITestCaseService>().GetAllAsync()).Single(t => t.Name == "Pay by card copy");
        Assert.Equal("with a visa", copy.Description);
        Assert.Equal(new[] { "open", "pay" }, (await host.Get<ITestStepService>().GetByTestCaseIdAsync(copy.Id)).OrderBy(s => s.OrderNo).Select(s => s.Description));
        Assert.Contains("ui", (await host.Get<IObjectLabelService>().GetLabelsByObjectIdAsync(copy.Id)).Select(l => l.Name));
        Assert.Equal(new[] { requirement }, await host.Get<ITestCaseService>().GetAssignedRequirementIdsAsync(copy.Id));
    }

    [Fact]
    public async Task A_cloned_requirement_takes_the_description_and_the_test_cases_of_its_source()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var testCase = (await host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = "Pay by card" })).Id;
        var source = (await host.Get<IRequirementService>().CreateAsync(new CreateRequirement { ProjectId = project, Name = "Refunds", Description = "in a day" })).Id;
        await host.Get<IRequirementService>().AssignTestCaseAsync(new AssignTestCasesToRequirement { RequirementId = source, TestCaseIds = new[] { testCase } });

        await host.Get<CloneRequirementBackgroundTaskHandler>().ExecuteAsync(new CloneBackgroundTaskArgs<Requirement>
        {
            Name = "Refunds copy", SourceId = source, ProjectId = project, TenantId = TestManagementHost.Tenant,
            Includes = new Requirement { TestCaseAssignments = true }
        }, Task);

        var copy = (await host.Get<IRequirementService>().GetAllAsync()).Single(r => r.Name == "Refunds copy");
        Assert.Equal("in a day", copy.Description);
        Assert.Equal(new[] { testCase }, await host.Get<IRequirementService>().GetAssignedTestCaseIdsAsync(copy.Id));
    }

    [Fact]
    public async Task The_clean_up_of_a_deleted_test_case_removes_its_attachments_steps_labels_and_the_test_case_and_an_unknown_object_type_fails()
    {
        var deleted = new List<Guid>();
        using var host = HostRecordingAttachmentDeletes(deleted);
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var testCase = (await host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = "Pay by card" })).Id;
        using (host.Request(project))
        {
            await host.Get<ITestStepService>().CreateAllAsync(testCase, new[] { new CreateTestStep { Description = "open" } });
        }
        await host.Get<IObjectLabelService>().CreateMultipleLabelsForObjectAsync(new CreateMultipleObjectLabels { ObjectId = testCase, ObjectType = ObjectType.TestCase, ProjectId = project, Labels = new[] { "ui" } });

        await host.Get<CleanUpBackgroundTaskHandler>().ExecuteAsync(new ObjectCleanUpArgs { ObjectType = ObjectType.TestCase, ObjectId = testCase }, Task);

        Assert.Equal(new[] { testCase }, deleted);
        Assert.Empty(await host.Get<ITestStepService>().GetByTestCaseIdAsync(testCase));
        Assert.Empty(await host.Get<IObjectLabelService>().GetLabelsByObjectIdAsync(testCase));
        await Assert.ThrowsAsync<CustomNotFoundException>(() => host.Get<ITestCaseService>().GetByIdAsync(testCase));
        await Assert.ThrowsAsync<ArgumentException>(() => host.Get<CleanUpBackgroundTaskHandler>().ExecuteAsync(new ObjectCleanUpArgs { ObjectType = ObjectType.Requirement, ObjectId = testCase }, Task));
    }

    [Fact]
    public async Task The_log_delete_removes_the_named_test_case_logs_with_their_attachments()
    {
        var deleted = new List<Guid>();
        using var host = HostRecordingAttachmentDeletes(deleted);
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var testCases = new[]
        {
            (await host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = "Login" })).Id,
            (await host.Get<ITestCaseService>().CreateAsync(new CreateTestCase { ProjectId = project, Name = "Logout" })).Id,
        };
        var execution = await host.Get<ITestExecutionFacade>().CreateTestExecutionAsync(new CreateTestExecution { ProjectId = project, Name = "By hand", TestCaseIds = testCases });
        var logs = host.Get<ITestCaseLogService>();
        var ids = (await logs.GetTestCaseLogsWithTestCase(execution.Id)).Select(l => l.Id).ToList();

        await host.Get<TestCaseLogDeleteBackgroundTaskHandler>().ExecuteAsync(new TestCaseLogDeleteBackgroundTaskArgs { TestCaseLogIds = ids.Take(1).ToList() }, Task);

        Assert.Equal(ids.Take(1), deleted);
        Assert.Equal(ids.Skip(1), (await logs.GetAllByIdsAsync(ids)).Select(l => l.Id));
    }

    [Fact]
    public async Task The_scheduled_entity_clean_up_asks_for_the_expired_attachments_to_be_removed()
    {
        using var host = new TestManagementHost();
        var requested = HandlersTests.Watch<EntityCleanupRequested>(host);

        await host.Get<EntityCleanUpTaskHandler>().ExecuteAsync(EmptyArgs.Value, Task);

        Assert.Equal("AttachmentExpirationInfo", Assert.Single(requested()).EntityName);
    }
}
