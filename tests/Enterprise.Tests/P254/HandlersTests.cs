using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Handlers;
using UiPath.TestManagementHub.TestManagement.ProcessManagers;
using UiPath.TestManagementHub.TestManagement.Services;
using Enterprise.Tests.P444;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Notification.Abstractions.Commands;
using UiPath.TestManagementHub.Platform.Abstractions.DTOs.Oms;
using UiPath.TestManagementHub.Platform.Abstractions.Services;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.SimpleServiceBus.Messages;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.WebApiCommon.Service.Impl;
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

    /// <summary>
    /// The messages of type T that go over the program's bus from now on.
    /// </summary>
    internal static Func<List<T>> Watch<T>(TestManagementHost host)
    {
        var messages = new List<RawMessage>();
        host.Get<ISimpleServiceBus>().SubscribeToRawMessages(new Monitor(messages));
        return () => messages.Where(m => m.MessageType == typeof(T).ToString()).Select(m => JsonConvert.DeserializeObject<T>(m.SerializedMessage)).ToList();
    }

    [Fact]
    public async Task A_run_a_user_started_notifies_of_its_end_with_a_link_to_it_and_a_run_still_going_or_started_by_none_notifies_nobody()
    {
        // the web program registers the platform settings and the routing that builds the link
        using var host = new TestManagementHost((services, configuration) => services
                .AddConfig<PlatformConfiguration>(configuration).AddConfig<BasicConfiguration>(configuration)
                .AddHttpContextAccessor().AddSingleton<IApplicationRoutingService, ApplicationRoutingService>(),
            ("Platform:IntegrationEnabled", "true"), ("Basic:FrontendUrl", "https://tm.example"), ("Basic:BackendUrl", "https://tm.example/api"),
            ("IdentityServer:Authority", "https://id.example"));
        using var request = host.Request();
        var project = await host.AddProject("PAY");
        var queued = Watch<CreateTestExecutionNotification>(host);
        var sent = Watch<SendNotification>(host);
        var events = Handler<TestExecutionNotificationEventHandler>(host);
        var notifications = Handler<TestExecutionNotificationProcessManager>(host);
        TestExecutionUpdated Run(TestExecutionStatus status, Guid? user) => new()
        {
            Id = Guid.NewGuid(), Name = "Nightly", Status = status, ExecutionFinished = new DateTime(2026, 12, 1, 22, 5, 0, DateTimeKind.Utc),
            ProjectId = project, CreatedBy = user, TenantId = TestManagementHost.Tenant
        };
        var finished = Run(TestExecutionStatus.Finished, TestManagementHost.User);

        foreach (var update in new[] { finished, Run(TestExecutionStatus.Running, TestManagementHost.User), Run(TestExecutionStatus.Cancelled, null) })
        {
            await events.Handle(update);
        }
        foreach (var command in queued())
        {
            await notifications.Handle(command);
        }

        Assert.Equal(3, queued().Count);
        var notification = Assert.Single(sent());
        Assert.Equal(("TestExecution.Finished", $"https://tm.example/PAY/testexecution/{finished.Id}", TestManagementHost.Tenant, "Nightly"),
            (notification.TopicName, notification.RedirectionUrl, notification.TenantId, notification.MessageParam["testExecutionName"]));
    }

    [Fact]
    public async Task The_end_of_a_tenant_decommission_closes_its_audit_entry_and_reports_it_deleted_while_one_in_progress_or_unknown_changes_nothing()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var reports = new List<(string Url, string Status)>();
        var oms = AttachmentTestHost.Fake<IOmsService>((method, args) =>
        {
            reports.Add(((string)args[0], ((OmsRequestDto)args[1]).Status));
            return Task.CompletedTask;
        });
        var audits = host.Get<ITenantDecommissionAuditService>();
        var operation = Guid.NewGuid();
        await audits.CreateAsync(new CreateTenantDecommissionAudit
        {
            TenantId = TestManagementHost.Tenant, OperationId = operation, OperationStart = DateTime.UtcNow, CallbackUrl = "https://oms.example/callback/1",
            OperationStatus = TenantDecommissionOperationStatus.InProgress, OperationType = TenantDecommissionOperationType.PlatformTenantDecommission
        });
        var handler = ActivatorUtilities.CreateInstance<TenantDecommissionEventHandler>(host.Provider, oms);
        TenantDecommissionFinished Finished(Guid id, TenantDecommissionOperationStatus status) => new()
        {
            TenantId = TestManagementHost.Tenant, OperationId = id, OperationStatus = status, OperationEnd = DateTime.UtcNow,
            OperationType = TenantDecommissionOperationType.PlatformTenantDecommission, CallbackUrl = "https://oms.example/callback/1"
        };

        await handler.Handle(Finished(operation, TenantDecommissionOperationStatus.InProgress));
        await handler.Handle(Finished(Guid.NewGuid(), TenantDecommissionOperationStatus.Completed));
        Assert.Empty(reports);
        await handler.Handle(Finished(operation, TenantDecommissionOperationStatus.Completed));

        using var scope = host.Provider.CreateScope();
        var audit = Assert.Single(await scope.ServiceProvider.GetRequiredService<ITenantDecommissionAuditService>().GetAsync(new TenantDecommissionAuditRequestModelDto { OperationId = operation }));
        Assert.Equal(TenantDecommissionOperationStatus.Completed, audit.OperationStatus);
        Assert.NotNull(audit.OperationEnd);
        Assert.Equal(new[] { ("https://oms.example/callback/1", "Deleted") }, reports);
    }

    [Fact]
    public async Task A_tracked_modification_marks_its_test_case_or_test_set_changed_by_the_user_now_and_none_is_tracked_while_a_project_moves_in()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var (project, testCase) = await TestCase(host);
        var testSet = (await host.Get<ITestSetService>().CreateAsync(new CreateTestSet { ProjectId = project, Name = "Smoke" })).Id;
        var handler = Handler<TrackModificationProcessManager>(host);
        async Task<(DateTime TestCase, DateTime TestSet)> Updated()
        {
            using var scope = host.Provider.CreateScope();
            return ((await scope.ServiceProvider.GetRequiredService<ITestCaseService>().GetByIdAsync(testCase)).Updated,
                (await scope.ServiceProvider.GetRequiredService<ITestSetService>().GetByIdAsync(testSet)).Updated);
        }
        var created = await Updated();

        using (host.Get<UiPath.TestManagementHub.WebApiCommon.IOperationContextAccessor>().SetScoped(c => c.WithProjectMigrationContext()))
        {
            await handler.Handle(new TrackModification { ObjectType = ObjectType.TestCase, ObjectId = testCase });
        }
        Assert.Equal(created, await Updated());
        await handler.Handle(new TrackModification { ObjectType = ObjectType.TestCase, ObjectId = testCase });
        await handler.Handle(new TrackModification { ObjectType = ObjectType.TestSet, ObjectId = testSet });

        var tracked = await Updated();
        Assert.True(tracked.TestCase > created.TestCase && tracked.TestSet > created.TestSet);
    }

    [Fact]
    public async Task The_automation_names_sent_for_a_test_case_are_stored_on_it()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var (_, testCase) = await TestCase(host);

        await Handler<TestCaseAutomationProcessManager>(host).Handle(new UpdateTestCaseAutomationNames { TestCaseId = testCase, AutomationProjectName = "Payments", AutomationTestCaseName = "CardTest" });

        using var scope = host.Provider.CreateScope();
        var stored = await scope.ServiceProvider.GetRequiredService<ITestCaseService>().GetByIdAsync(testCase);
        Assert.Equal(("Payments", "CardTest"), (stored.AutomationProjectName, stored.AutomationTestCaseName));
    }

    [Fact]
    public async Task Test_cases_are_assigned_to_a_test_set_of_a_connected_tool_only_when_the_connector_asks()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var (project, testCase) = await TestCase(host);
        await Handler<ExternalTestSetHandler>(host).Handle(new ExternalTestSetCreated { ProjectId = project, Name = "Regression", Source = Source.ThirdParty, ExternalTestSetId = Guid.NewGuid() });
        var testSets = host.Get<ITestSetService>();
        var external = Assert.Single(await testSets.GetAllAsync()).Id;

        await Assert.ThrowsAsync<CustomInvalidOperationException>(() => testSets.AssignTestCaseAsync(new AssignTestCasesToTestSet { TestSetId = external, TestCaseIds = new[] { testCase } }));
        Assert.Empty(await testSets.GetAssignedTestCaseIdsAsync(external));
        await testSets.AssignTestCaseAsync(new AssignTestCasesToTestSet { TestSetId = external, TestCaseIds = new[] { testCase }, AllowExternalEntity = true });

        Assert.Equal(new[] { testCase }, await testSets.GetAssignedTestCaseIdsAsync(external));
    }

    [Fact]
    public async Task A_run_imported_from_a_connected_tool_is_created_and_updated_its_results_logged_once_per_case_and_only_its_tool_finishes_it()
    {
        using var host = new TestManagementHost();
        using var request = host.Request();
        var (project, testCase) = await TestCase(host);
        var runs = Handler<TestExecutionProcessManager>(host);
        var logs = Handler<TestCaseLogProcessManager>(host);
        var run = Guid.NewGuid();
        var start = new DateTime(2026, 12, 1, 22, 0, 0, DateTimeKind.Utc);

        await runs.Handle(new CreateTestExecutionFromImport { Id = run, ProjectId = project, Name = "Nightly", Source = Source.ThirdParty, ExecutionStart = start, Status = TestExecutionStatus.Running });
        await logs.Handle(new CreateTestCaseLogFromImport { TestExecutionId = run, TestCaseId = testCase, ProjectId = project, Result = Result.Failed, ExecutionStart = start });
        await logs.Handle(new CreateTestCaseLogFromImport { TestExecutionId = run, TestCaseId = testCase, ProjectId = project, Result = Result.Passed, ExecutionStart = start });
        await runs.Handle(new UpdateTestExecutionFromImport { Id = run, ExecutionStart = start, ExecutionFinished = start.AddMinutes(5), Status = TestExecutionStatus.Finished });
        await Assert.ThrowsAsync<CustomInvalidOperationException>(() => runs.Handle(new FinishTestExecution { Id = run }));

        using var scope = host.Provider.CreateScope();
        var stats = await scope.ServiceProvider.GetRequiredService<ITestExecutionService>().GetByIdWithStatsAsync(run);
        Assert.Equal(("Nightly", TestExecutionStatus.Finished, start.AddMinutes(5), 1, 0), (stats.Name, stats.Status, stats.ExecutionFinished, stats.Passed, stats.Failed));
    }

    private sealed class Monitor(List<RawMessage> messages) : IHandle<RawMessage>
    {
        public Task Handle(RawMessage message)
        {
            messages.Add(message);
            return Task.CompletedTask;
        }
    }
}
