using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Exceptions;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.ServiceNow.Connector;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.BackgroundTasks;
using UiPath.TestManagementHub.ServiceNow.Connector.Controllers;
using UiPath.TestManagementHub.ServiceNow.Connector.Domain;
using UiPath.TestManagementHub.ServiceNow.Connector.Handler;
using UiPath.TestManagementHub.ServiceNow.Connector.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using Xunit;
using CreateConnectorDefect = UiPath.TestManagementHub.Connectors.ConnectorContract.Commands.CreateConnectorDefect;

namespace Enterprise.Tests.P391;

public class ServiceNowConnectorTests
{
    private static string Answer(object result) => JObject.FromObject(new { result }).ToString();

    private static (int, string) Ok(object result) => (200, Answer(result));

    private static ServiceNowTestCaseEntity TestCase(ServiceNowTestHost host, Guid connectionId, string sysId, Guid tmTestCaseId, Guid? automationId = null) => new()
    {
        ConnectionId = connectionId, SysId = sysId, TmTestCaseId = tmTestCaseId, AutomationId = automationId, TmProjectId = host.ProjectId, TenantId = host.TenantId
    };

    /// <summary>
    /// A ServiceNow connector made in the app gets a connection with the form's defaults in the
    /// tenant; other types are left alone; deleting it removes the connection and what it keeps.
    /// </summary>
    [Fact]
    public async Task Connector_created_in_the_app_gets_a_connection_with_the_form_defaults_until_it_is_deleted()
    {
        var fields = new ServiceNowConnector().GetDefaultConfiguration().ToList();
        Assert.Equal(new[] { "serverUrl", "userName", "password", "defectType", "apiKey" }, fields.Select(f => f.Key));
        Assert.Equal(("Password", "Select", "None"), (fields[2].ValueType, fields[3].ValueType, fields[3].DefaultValueAsString));
        Assert.StartsWith("data:image/png;base64,iVBOR", new ServiceNowConnector().Image);

        await using var host = new ServiceNowTestHost();
        var id = Guid.NewGuid();
        await host.RunAsync<ServiceNowConnectionHandler>(async h =>
        {
            await h.Handle(new ConnectorCreated { Id = Guid.NewGuid(), Type = "Jira", ProjectId = host.ProjectId });
            await h.Handle(new ConnectorCreated { Id = id, Type = "ServiceNow", ProjectId = host.ProjectId });
        });

        var connection = host.Read(db => db.Connections.IgnoreQueryFilters().Single());
        Assert.Equal((id, host.TenantId, host.ProjectId, "None", ""), (connection.Id, connection.TenantId, connection.TmProjectId, connection.DefectType, connection.ServerUrl));

        await host.AddAsync(TestCase(host, id, "tc1", Guid.NewGuid()));
        await host.RunAsync<ServiceNowConnectionHandler>(h => h.Handle(new ConnectorDeleted { Id = id, Type = "ServiceNow" }));

        Assert.Equal((0, 0), host.Read(db => (db.Connections.IgnoreQueryFilters().Count(), db.TestCases.IgnoreQueryFilters().Count())));
        Assert.Single(host.Messages<ConnectorTestCasesDeleted>());
    }

    private static JObject Form(string password, string defectType = "Defect") =>
        JObject.FromObject(new { serverUrl = "", userName = "ann", password, defectType });

    /// <summary>
    /// Saving the form pings the instance with the given user, stores the password protected and
    /// a token, and tells the app which syncs the connection offers; the masked password keeps the
    /// stored one; deleting clears the settings and turns defects off.
    /// </summary>
    [Fact]
    public async Task Configuration_is_checked_against_the_instance_stored_protected_and_cleared_on_delete()
    {
        await using var host = new ServiceNowTestHost();
        await host.ServeServiceNowAsync((_, path) => path.StartsWith("/api/now/table/sys_user?sysparm_limit=1") ? Ok(Array.Empty<object>()) : (404, ""));
        var connection = await host.AddConnectionAsync();
        var form = Form("pw");
        form["serverUrl"] = host.ServiceNowUrl;

        await host.RunAsync<ServiceNowConnectorController>(async c => Assert.IsType<OkObjectResult>((await c.UpdateConfiguration(connection.Id, form)).Result));
        var stored = host.Read(db => db.Connections.IgnoreQueryFilters().Single());
        Assert.Equal(("wp", "Defect"), (stored.Password, stored.DefectType));
        Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("ann:pw")), host.Requests.Single().Authorization);
        var capabilities = host.Messages<UpdateConnectorCapabilities>().Single();
        Assert.Equal((connection.Id, true, UpdateMode.CreateOrUpdate), (capabilities.Id, capabilities.SyncDefects, capabilities.UpdateMode));

        form["password"] = "***";
        form["defectType"] = "None";
        await host.RunAsync<ServiceNowConnectorController>(c => c.UpdateConfiguration(connection.Id, form));
        Assert.Equal(("wp", connection.Token), host.Read(db => (db.Connections.IgnoreQueryFilters().Single().Password, db.Connections.IgnoreQueryFilters().Single().Token)));
        Assert.False(host.Messages<UpdateConnectorCapabilities>()[1].SyncDefects);

        await host.RunAsync<ServiceNowConnectorController>(async c =>
        {
            var read = (IEnumerable<UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs.FormFieldDto>)((OkObjectResult)(await c.GetConfiguration(connection.Id)).Result).Value;
            Assert.Equal(("pw", connection.Token), (read.Single(f => f.Key == "password").DefaultValueAsString, read.Single(f => f.Key == "apiKey").DefaultValueAsString));
            Assert.IsType<NoContentResult>(await c.DeleteConfiguration(connection.Id));
        });
        stored = host.Read(db => db.Connections.IgnoreQueryFilters().Single());
        Assert.Equal(("", "", "None"), (stored.ServerUrl, stored.UserName, stored.DefectType));
    }

    [Theory]
    [InlineData(401, "{}", nameof(ErrorCodes.Validation_ServiceNow_Wrong_Username_Or_Password))]
    [InlineData(404, "{}", nameof(ErrorCodes.Validation_ServiceNow_ServerUrl_Wrong))]
    [InlineData(500, "{}", nameof(ErrorCodes.Validation_ServiceNow_Connection_Not_Reachable))]
    [InlineData(200, "<html>login</html>", nameof(ErrorCodes.Validation_ServiceNow_ServerUrl_Wrong))]
    [InlineData(0, "", nameof(ErrorCodes.Validation_ServerUrl_Malformed))]
    public async Task A_failed_ping_names_the_wrong_setting_and_sends_no_capabilities(int status, string body, string error)
    {
        await using var host = new ServiceNowTestHost();
        await host.ServeServiceNowAsync((_, _) => (status, body));
        var connection = await host.AddConnectionAsync();
        var form = Form("pw");
        form["serverUrl"] = status == 0 ? "http//no host" : host.ServiceNowUrl;

        var ex = await Assert.ThrowsAsync<ConnectorConfigurationException>(() =>
            host.RunAsync<ServiceNowConnectorController>(c => c.UpdateConfiguration(connection.Id, form)));

        Assert.Equal(typeof(ErrorCodes).GetProperty(error).GetValue(null), ex.Message);
        Assert.Empty(host.Messages<UpdateConnectorCapabilities>());
    }

    [Fact]
    public void Configuration_needs_every_field_within_255_characters()
    {
        var validator = new ServiceNowConfigurationValidator();
        var valid = new UpdateServiceNowConfiguration { Id = Guid.NewGuid(), ServerUrl = "http://sn", UserName = "ann", Password = "pw", DefectType = "None" };
        Assert.True(validator.Validate(valid).IsValid);

        var errors = validator.Validate(new UpdateServiceNowConfiguration { UserName = new string('u', 256) }).Errors.Select(e => e.ErrorMessage).ToList();
        Assert.Equal(new[] { ErrorCodes.Validation_Common_Id_Cannot_Be_Blank, ErrorCodes.Validation_ServerUrl_Cannot_Be_Blank, ErrorCodes.Validation_Username_Too_Long,
            ErrorCodes.Validation_Password_Cannot_Be_Blank, ErrorCodes.Validation_DefectType_Cannot_Be_Blank }, errors);
    }

    private static JObject Hook(string eventType, string sysId, string name = "Login") =>
        JObject.FromObject(new { eventType, sysId, sysClassName = "rm_story", name, description = "d" });

    /// <summary>
    /// ServiceNow's calls keep the records of the token's connection and tell the app; the app's
    /// answer links the record to its requirement; a connection without the capability and an
    /// unknown token change nothing and still get 204.
    /// </summary>
    [Fact]
    public async Task Web_hook_calls_keep_the_records_of_the_tokens_connection_and_tell_the_app()
    {
        await using var host = new ServiceNowTestHost();
        var connection = await host.AddConnectionAsync();
        var controller = (Func<ServiceNowWebHookController, Task<ActionResult>> call) => host.RunAsync<ServiceNowWebHookController>(async c => Assert.IsType<NoContentResult>(await call(c)));

        await controller(c => c.Requirement(connection.Token, Hook("create", "r1")));
        var requirement = host.Read(db => db.Requirements.IgnoreQueryFilters().Single());
        var created = host.Messages<ConnectorRequirementCreated>().Single();
        Assert.Equal(("r1", connection.Id, requirement.Id, "Login"), (requirement.SysId, requirement.ConnectionId, created.ConnectorRequirementId, created.Name));
        Assert.Equal(host.ServiceNowUrl + "/nav_to.do?uri=/rm_story.do?sys_id=r1", created.ForeignReference);

        var tmRequirementId = Guid.NewGuid();
        await host.RunAsync<ServiceNowRequirementHandler>(h => h.Handle(new RequirementCreated { Id = tmRequirementId, ConnectorRequirementId = requirement.Id }));
        await controller(c => c.Requirement(connection.Token, Hook("update", "r1", "Logout")));
        var updated = host.Messages<ConnectorRequirementUpdated>().Single();
        Assert.Equal((tmRequirementId, "Logout"), (updated.Id, updated.Name));

        await controller(c => c.TestCase(connection.Token, Hook("create", "t1")));
        var testCase = host.Read(db => db.TestCases.IgnoreQueryFilters().Single());
        var tmTestCaseId = Guid.NewGuid();
        await host.RunAsync<ServiceNowTestCaseHandler>(h => h.Handle(new TestCaseCreated { Id = tmTestCaseId, ConnectorTestCaseId = testCase.Id }));
        Assert.Equal(("t1", tmTestCaseId), host.Read(db => (db.TestCases.IgnoreQueryFilters().Single().SysId, db.TestCases.IgnoreQueryFilters().Single().TmTestCaseId)));

        await controller(c => c.Requirement("unknown", Hook("create", "r2")));
        host.Capable = false;
        await controller(c => c.Requirement(connection.Token, Hook("create", "r3")));
        Assert.Equal(1, host.Read(db => db.Requirements.IgnoreQueryFilters().Count()));

        host.Capable = true;
        await controller(c => c.Requirement(connection.Token, Hook("delete", "r1")));
        Assert.Equal((0, tmRequirementId), (host.Read(db => db.Requirements.IgnoreQueryFilters().Count()), host.Messages<ConnectorRequirementDeleted>().Single().Id));
        await host.RunAsync<ServiceNowWebHookController>(c => Task.FromResult(Assert.IsType<OkResult>(c.IsAlive(connection.Token))));
    }

    [Fact]
    public async Task A_requirement_unlinked_in_the_app_is_forgotten()
    {
        await using var host = new ServiceNowTestHost();
        var connection = await host.AddConnectionAsync();
        var requirement = new ServiceNowRequirementEntity { ConnectionId = connection.Id, SysId = "r1", TmRequirementId = Guid.NewGuid(), TmProjectId = host.ProjectId, TenantId = host.TenantId };
        await host.AddAsync(requirement);

        await host.RunAsync<ServiceNowRequirementHandler>(async h =>
        {
            await h.Handle(new RequirementUnlinked { Id = requirement.TmRequirementId, ConnectorRequirementId = null });
            Assert.Equal(1, host.Read(db => db.Requirements.IgnoreQueryFilters().Count()));
            await h.Handle(new RequirementUnlinked { Id = requirement.TmRequirementId, ConnectorRequirementId = requirement.Id });
        });

        Assert.Equal(0, host.Read(db => db.Requirements.IgnoreQueryFilters().Count()));
    }

    /// <summary>
    /// A changed automation on a linked test case queues the task, which writes it onto the
    /// ServiceNow test case; an unchanged one queues nothing; deleting the test case clears it.
    /// </summary>
    [Fact]
    public async Task A_changed_automation_is_written_onto_the_ServiceNow_test_case()
    {
        await using var host = new ServiceNowTestHost();
        await host.ServeServiceNowAsync((_, _) => Ok(new { sys_id = "tc1" }));
        var connection = await host.AddConnectionAsync();
        var tmTestCaseId = Guid.NewGuid();
        await host.AddAsync(TestCase(host, connection.Id, "tc1", tmTestCaseId));
        var automationId = Guid.NewGuid();
        var updated = new TestCaseUpdated { Id = tmTestCaseId, AutomationId = automationId, AutomationProjectName = "Shop", AutomationTestCaseName = "Login" };

        await host.RunAsync<ServiceNowTestCaseHandler>(async h =>
        {
            await h.Handle(updated);
            await h.Handle(updated);
        });

        var (method, args) = host.Tasks.Calls.Single();
        var taskArgs = (ServiceNowUpdateAutomationBackgroundTaskArgs)args[0];
        Assert.Equal(("EnqueueAsync", connection.Id, "tc1", automationId), (method, taskArgs.ConnectionId, taskArgs.TestCaseSysId, taskArgs.AutomationId));
        await host.RunAsync<ServiceNowUpdateAutomationBackgroundTaskHandler>(async h => Assert.Equal(BackgroundTaskResult.Ok, await h.ExecuteAsync(taskArgs, new ServiceNowBackgroundTask())));
        var request = host.Requests.Single();
        Assert.Equal(("PATCH", "/api/now/table/sn_test_management_test/tc1"), (request.Method, request.PathAndQuery));
        Assert.Equal((automationId.ToString(), "Shop", "Login"), ((string)JObject.Parse(request.Body)["u_automation_id"], (string)JObject.Parse(request.Body)["u_automation_project_name"], (string)JObject.Parse(request.Body)["u_automation_test_case_name"]));

        await host.RunAsync<ServiceNowTestCaseHandler>(h => h.Handle(new TestCaseDeleted { Id = tmTestCaseId, ConnectorTestCaseId = host.Read(db => db.TestCases.IgnoreQueryFilters().Single().Id) }));
        var cleared = (ServiceNowUpdateAutomationBackgroundTaskArgs)host.Tasks.Calls[1].Args[0];
        Assert.Equal(("tc1", (Guid?)null), (cleared.TestCaseSysId, cleared.AutomationId));
        Assert.Equal(0, host.Read(db => db.TestCases.IgnoreQueryFilters().Count()));
    }

    [Fact]
    public async Task An_automation_task_for_a_deleted_connection_ends_without_a_call_and_a_refused_one_fails()
    {
        await using var host = new ServiceNowTestHost();
        await host.ServeServiceNowAsync((_, _) => (403, "{}"));
        var connection = await host.AddConnectionAsync();

        await host.RunAsync<ServiceNowUpdateAutomationBackgroundTaskHandler>(async h =>
        {
            Assert.Equal(BackgroundTaskResult.Ok, await h.ExecuteAsync(new ServiceNowUpdateAutomationBackgroundTaskArgs { ConnectionId = Guid.NewGuid(), TestCaseSysId = "tc1" }, new ServiceNowBackgroundTask()));
            Assert.Empty(host.Requests);
            var ex = await Assert.ThrowsAsync<HttpClientApiException>(() => h.ExecuteAsync(new ServiceNowUpdateAutomationBackgroundTaskArgs { ConnectionId = connection.Id, TestCaseSysId = "tc1" }, new ServiceNowBackgroundTask()));
            Assert.Equal(System.Net.HttpStatusCode.Forbidden, ex.StatusCode);
        });
    }

    private static TestCaseLogDto Log(Guid executionId, Guid testCaseId, Result result, bool ended = true) => new()
    {
        Id = Guid.NewGuid(), TestExecutionId = executionId, TestCaseId = testCaseId, Result = result, VariationId = "v1",
        ExecutionStart = new DateTime(2024, 1, 2, 3, 4, 5), ExecutionEnd = ended ? new DateTime(2024, 1, 2, 3, 5, 0) : null
    };

    /// <summary>
    /// An execution synchronized from Orchestrator queues the task; the task opens a suite on the
    /// instance, sends the ended results of linked test cases in a run and records them; a later
    /// push of the finished execution uses the same suite, closes it and forgets the records.
    /// </summary>
    [Fact]
    public async Task Executed_results_go_to_a_ServiceNow_suite_that_closes_when_the_execution_finishes()
    {
        await using var host = new ServiceNowTestHost();
        var results = 0;
        await host.ServeServiceNowAsync((method, path) => (method, path) switch
        {
            ("POST", "/api/now/table/sn_test_management_test_execution") => Ok(new { sys_id = "suite1" }),
            ("POST", "/api/now/table/sn_test_management_test_run") => Ok(new { sys_id = "run1" }),
            ("POST", "/api/now/table/sn_test_management_test_result") => Ok(new { sys_id = "res" + ++results }),
            _ => Ok(new { })
        });
        var connection = await host.AddConnectionAsync();
        var (passed, failed) = (Guid.NewGuid(), Guid.NewGuid());
        await host.AddAsync(TestCase(host, connection.Id, "tcP", passed));
        await host.AddAsync(TestCase(host, connection.Id, "tcF", failed));
        host.Execution = new TestExecutionDto { Id = Guid.NewGuid(), Name = "Nightly", ExecutionStart = DateTime.UtcNow, Status = TestExecutionStatus.Running };
        host.Logs.AddRange(new[] { Log(host.Execution.Id, passed, Result.Passed), Log(host.Execution.Id, failed, Result.Failed, ended: false) });

        await host.RunAsync<ServiceNowOrchestratorHandler>(h => h.Handle(new OrchestratorTestExecutionSynchronized { ProjectId = host.ProjectId, TestExecutionId = host.Execution.Id, CorrelationId = Guid.NewGuid() }));
        var args = (ServiceNowOrchestratorBackgroundTaskArgs)host.Tasks.Calls.Single().Args[0];
        Assert.Equal((host.ProjectId, host.Execution.Id), (args.TmProjectId, args.TmTestExecutionId));
        await host.RunAsync<ServiceNowOrchestratorBackgroundTaskHandler>(h => h.ExecuteAsync(args, new ServiceNowBackgroundTask()));

        var sent = host.Requests.Where(r => r.PathAndQuery.EndsWith("test_result")).Select(r => JObject.Parse(r.Body)).Single();
        Assert.Equal(("tcP", "passed", "run1"), ((string)sent["test_case"], (string)sent["result"], (string)sent["test_run"]));
        Assert.Equal("Variation: v1; Start time: 2024-01-02 03:04:05 (UTC); End time: 2024-01-02 03:05:00 (UTC)", (string)sent["comments"]);
        Assert.Equal(("suite1", "res1"), host.Read(db => (db.TestExecutions.IgnoreQueryFilters().Single().SysId, db.TestCaseLogs.IgnoreQueryFilters().Single().SysId)));
        Assert.Contains(host.Requests, r => r.Method == "PATCH" && r.PathAndQuery == "/api/now/table/sn_test_management_test_run/run1");

        host.Execution.Status = TestExecutionStatus.Finished;
        host.Execution.ExecutionFinished = DateTime.UtcNow;
        host.Logs[1].ExecutionEnd = DateTime.UtcNow;
        await host.RunAsync<ServiceNowOrchestratorBackgroundTaskHandler>(h => h.ExecuteAsync(args, new ServiceNowBackgroundTask()));

        Assert.Single(host.Requests, r => r.PathAndQuery.EndsWith("test_execution"));
        var close = host.Requests.Single(r => r.PathAndQuery == "/api/now/table/sn_test_management_test_execution/suite1");
        Assert.Equal("complete", (string)JObject.Parse(close.Body)["state"]);
        Assert.Equal((0, 0), host.Read(db => (db.TestExecutions.IgnoreQueryFilters().Count(), db.TestCaseLogs.IgnoreQueryFilters().Count())));
    }

    [Fact]
    public async Task A_result_the_instance_refuses_is_not_recorded_and_the_run_still_closes()
    {
        await using var host = new ServiceNowTestHost();
        await host.ServeServiceNowAsync((method, path) => path.EndsWith("test_result") && method == "POST"
            ? (host.Requests.Last().Body.Contains("tcF") ? (500, "{}") : Ok(new { sys_id = "res1" }))
            : Ok(new { sys_id = "x1" }));
        var connection = await host.AddConnectionAsync();
        var (passed, failed) = (Guid.NewGuid(), Guid.NewGuid());
        await host.AddAsync(TestCase(host, connection.Id, "tcP", passed));
        await host.AddAsync(TestCase(host, connection.Id, "tcF", failed));
        host.Execution = new TestExecutionDto { Id = Guid.NewGuid(), Name = "Nightly", Status = TestExecutionStatus.Running };
        host.Logs.AddRange(new[] { Log(host.Execution.Id, passed, Result.Passed), Log(host.Execution.Id, failed, Result.Failed) });

        await host.RunAsync<ServiceNowOrchestratorBackgroundTaskHandler>(h => h.ExecuteAsync(
            new ServiceNowOrchestratorBackgroundTaskArgs { TmProjectId = host.ProjectId, TmTestExecutionId = host.Execution.Id }, new ServiceNowBackgroundTask()));

        Assert.Equal(("res1", passed), host.Read(db => (db.TestCaseLogs.IgnoreQueryFilters().Single().SysId, db.TestCaseLogs.IgnoreQueryFilters().Single().TmTestCaseId)));
        Assert.Equal(("PATCH", "/api/now/table/sn_test_management_test_run/x1"), (host.Requests.Last().Method, host.Requests.Last().PathAndQuery));
    }

    /// <summary>
    /// The defect command queues the task; the task opens the defect on every defect connection
    /// with the linked requirements of that connection and the log's attachments, and tells the app
    /// its number and address; a refused one is reported failed.
    /// </summary>
    [Theory]
    [InlineData(201, SyncStatus.Success)]
    [InlineData(500, SyncStatus.Failed)]
    public async Task A_defect_is_opened_in_ServiceNow_with_its_requirements_and_attachments(int status, SyncStatus expected)
    {
        await using var host = new ServiceNowTestHost();
        await host.ServeServiceNowAsync((method, path) => path.StartsWith("/api/now/table/rm_defect")
            ? (status, Answer(new { sys_id = "d1", number = "DFCT0001" })) : Ok(new { sys_id = "a1" }));
        var connection = await host.AddConnectionAsync();
        var tmRequirementId = Guid.NewGuid();
        await host.AddAsync(new ServiceNowRequirementEntity { ConnectionId = connection.Id, SysId = "r1", TmRequirementId = tmRequirementId, TmProjectId = host.ProjectId, TenantId = host.TenantId });
        host.Attachments.Add(new AttachmentContentDto { FileName = "log.txt", Base64 = "YQ==" });
        var command = new CreateConnectorDefect { Id = Guid.NewGuid(), ProjectId = host.ProjectId, Name = "Broken", Description = "It fails", LinkedRequirements = new[] { tmRequirementId, Guid.NewGuid() } };

        await host.RunAsync<ServiceNowDefectHandler>(h => h.Handle(command));
        var args = (ServiceNowCreateDefectBackgroundTaskArgs)host.Tasks.Calls.Single().Args[0];
        await host.RunAsync<ServiceNowCreateDefectBackgroundTaskHandler>(h => h.ExecuteAsync(args, new ServiceNowBackgroundTask { CorrelationId = Guid.NewGuid() }));

        var defect = JObject.Parse(host.Requests.First().Body);
        Assert.Equal(("Broken", "r1"), ((string)defect["short_description"], (string)defect["linked_items"]));
        var synced = host.Messages<ConnectorDefectSynced>().Last();
        Assert.Equal((command.Id, expected), (synced.Id, synced.SyncStatus));
        if (expected == SyncStatus.Success)
        {
            Assert.Equal(("DFCT0001", host.ServiceNowUrl + "/nav_to.do?uri=/rm_defect.do?sys_id=d1"), (synced.Key, synced.ExternalUrl));
            Assert.Equal("/api/now/attachment/file?table_name=rm_defect&table_sys_id=d1&file_name=log.txt", host.Requests[1].PathAndQuery);
            Assert.Equal("a", host.Requests[1].Body);
        }
        else
        {
            Assert.Single(host.Requests);
        }
    }

    [Fact]
    public async Task Defect_kpis_count_the_instances_defects_and_a_refusal_is_a_kpi_error()
    {
        await using var host = new ServiceNowTestHost();
        var refuse = false;
        await host.ServeServiceNowAsync((_, path) => refuse ? (401, "{}") : Ok(Enumerable.Repeat(new { }, path switch
        {
            "/api/now/table/rm_defect?sysparm_query=" => 9,
            "/api/now/table/rm_defect?sysparm_query=stateNOT IN3,7" => 5,
            "/api/now/table/rm_defect?sysparm_query=stateIN3,7" => 4,
            "/api/now/table/rm_defect?sysparm_query=stateNOT IN3,7^priority=1" => 2,
            "/api/now/table/rm_defect?sysparm_query=stateNOT IN3,7^priority!=1" => 3,
            _ => 0
        })));
        var connection = await host.AddConnectionAsync();

        await host.RunAsync<IDefectKPIService>(async kpi =>
        {
            var kpis = await kpi.GetDefectKPIsAsync(connection.Id);
            Assert.Equal((ConnectorKPIStatus.Success, 9, 2, 3, 5, 4), (kpis.Status, kpis.TotalDefects, kpis.CriticalDefects, kpis.ModerateDefects, kpis.OpenDefects, kpis.ClosedDefects));
            Assert.Equal(host.ServiceNowUrl + "/nav_to.do?uri=/rm_defect_list.do?sysparm_query=priority=1^stateNOT IN3,7", kpis.CriticalDefectsLink);
            refuse = true;
            await Assert.ThrowsAsync<ConnectorDefectKPIException>(() => kpi.GetDefectKPIsAsync(connection.Id));
        });
    }
}
