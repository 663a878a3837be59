using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using AutoMapper;
using Enterprise.Tests.P112;
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.Infrastructure;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.AzureDevOps.Connector;
using UiPath.TestManagementHub.AzureDevOps.Connector.BackgroundTasks;
using UiPath.TestManagementHub.AzureDevOps.Connector.Controllers;
using UiPath.TestManagementHub.AzureDevOps.Connector.Domain;
using UiPath.TestManagementHub.AzureDevOps.Connector.Handler;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using Xunit;
using TestExecutionDto = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.TestExecutionDto;
using static Enterprise.Tests.P255.AzureDevOpsTestHost;

namespace Enterprise.Tests.P255;

public class AzureDevOpsConnectorTests
{
    private static Task<AzureDevOpsConnectionEntity> AddConnectionAsync(AzureDevOpsTestHost host, string defectType = "Bug") =>
        host.AddAsync(new AzureDevOpsConnectionEntity
        {
            Id = Guid.NewGuid(), ServerUrl = AzureDevOpsServer.Url, PersonalAccessToken = "tap", ProjectName = "Shop", DefectType = defectType,
            TmProjectId = host.ProjectId, Token = Guid.NewGuid().ToString(), TenantId = host.TenantId,
        });

    private static Task<AzureDevOpsRequirementEntity> AddRequirementAsync(AzureDevOpsTestHost host, Guid connectionId, string workItemId, Guid tmRequirementId) =>
        host.AddAsync(new AzureDevOpsRequirementEntity
        {
            ConnectionId = connectionId, AzureDevOpsId = workItemId, AzureDevOpsRevision = "1", TmRequirementId = tmRequirementId, TmProjectId = host.ProjectId, TenantId = host.TenantId,
        });

    private static Task<AzureDevOpsTestCaseEntity> AddTestCaseAsync(AzureDevOpsTestHost host, Guid connectionId, string workItemId, Guid tmTestCaseId, Guid? automationId = null) =>
        host.AddAsync(new AzureDevOpsTestCaseEntity
        {
            ConnectionId = connectionId, AzureDevOpsId = workItemId, AzureDevOpsRevision = "1", TmTestCaseId = tmTestCaseId, AutomationId = automationId, TmProjectId = host.ProjectId,
            TenantId = host.TenantId,
        });

    [Fact]
    public void Connector_offers_all_syncs_and_its_form_fields_in_display_order()
    {
        var connector = new AzureDevOpsConnector();

        var fields = connector.GetDefaultConfiguration().ToList();
        var capabilities = connector.GetDefaultCapabilities();

        Assert.Equal(new[] { "serverUrl", "personalAccessToken", "defectType", "projectName", "apiKey" }, fields.Select(f => f.Key));
        Assert.Equal(new[] { "Server Url", "Personal access token", "Defect Type", "Project name", "Api Key" }, fields.Select(f => f.DisplayName));
        Assert.Equal(("Password", "Select", "None"), (fields[1].ValueType, fields[2].ValueType, fields[2].DefaultValue));
        Assert.Equal(new[] { "None", "Bug", "Issue" }, fields[2].PossibleValues);
        Assert.Equal((true, true, true, true), (capabilities.SyncRequirements, capabilities.SyncDefects, capabilities.SyncExecutions, capabilities.SyncTestCases));
        Assert.Equal("AzureDevOps", connector.Name);
        Assert.StartsWith("data:image/png;base64,", connector.Image);
    }

    /// <summary>
    /// An Azure DevOps connector made in the app gets a connection with the form's defaults in the
    /// tenant; other types are left alone; deleting it removes its requirements, test cases and
    /// the connection, and tells the app which records went.
    /// </summary>
    [Fact]
    public async Task Connector_created_in_the_app_gets_a_connection_until_it_is_deleted()
    {
        await using var host = new AzureDevOpsTestHost();
        var id = Guid.NewGuid();
        using (host.AsTenant())
        {
            var handler = host.Create<AzureDevOpsConnectionHandler>();
            await handler.Handle(new ConnectorCreated { Id = Guid.NewGuid(), Type = "Jira", ProjectId = host.ProjectId });
            await handler.Handle(new ConnectorCreated { Id = id, Type = "AzureDevOps", ProjectId = host.ProjectId });
        }

        var connection = host.Read(db => db.Connections.IgnoreQueryFilters().Single());
        Assert.Equal((id, host.TenantId, host.ProjectId, "None", ""), (connection.Id, connection.TenantId, connection.TmProjectId, connection.DefectType, connection.ServerUrl));
        Assert.False(string.IsNullOrEmpty(connection.Token));

        var tmRequirement = Guid.NewGuid();
        var tmTestCase = Guid.NewGuid();
        await AddRequirementAsync(host, id, "12", tmRequirement);
        await AddTestCaseAsync(host, id, "13", tmTestCase);
        using (host.AsTenant())
        {
            await host.Create<AzureDevOpsConnectionHandler>().Handle(new ConnectorDeleted { Id = id, Type = "AzureDevOps" });
        }

        Assert.Equal((0, 0, 0), host.Read(db => (db.Connections.IgnoreQueryFilters().Count(), db.Requirements.IgnoreQueryFilters().Count(), db.TestCases.IgnoreQueryFilters().Count())));
        Assert.Equal(new[] { tmRequirement }, Assert.Single(host.Messages<ConnectorRequirementsDeleted>()).Ids);
        Assert.Equal(new[] { tmTestCase }, Assert.Single(host.Messages<ConnectorTestCasesDeleted>()).Ids);
    }

    private static JObject Form(string pat, string defectType = "Bug", string serverUrl = AzureDevOpsServer.Url, string projectName = "Shop") =>
        JObject.FromObject(new { serverUrl, personalAccessToken = pat, projectName, defectType });

    private static Dictionary<string, object> Fields(ActionResult<IEnumerable<FormFieldDto>> result) =>
        ((IEnumerable<FormFieldDto>)((OkObjectResult)result.Result).Value).ToDictionary(f => f.Key, f => f.DefaultValue);

    /// <summary>
    /// Saving the form pings the project with the token, stores the token protected, keeps the API
    /// key, and tells the app whether defects sync; a later save with the masked token keeps the
    /// stored one; reading masks the token; deleting clears the settings and the key, and the next
    /// save issues a new key.
    /// </summary>
    [Fact]
    public async Task Configuration_is_checked_against_the_project_stored_protected_and_cleared_on_delete()
    {
        await using var host = new AzureDevOpsTestHost();
        host.AzureDevOps.Answer = (_, path, _) => path == "/org/Shop/_apis?api-version=5.1" ? (HttpStatusCode.OK, "{}") : (HttpStatusCode.NotFound, "{}");
        var connection = await AddConnectionAsync(host, defectType: "None");
        using var tenant = host.AsTenant();
        var controller = host.Create<AzureDevOpsConnectorController>();

        var saved = Fields(await controller.UpdateConfiguration(connection.Id, Form("pat")));
        var token = host.Read(db => db.Connections.IgnoreQueryFilters().Single().Token);
        await controller.CreateConfiguration(connection.Id, Form("***", defectType: "None"));

        Assert.Equal(("***", "Bug", token), ((string)saved["personalAccessToken"], (string)saved["defectType"], (string)saved["apiKey"]));
        var stored = host.Read(db => db.Connections.IgnoreQueryFilters().Single());
        Assert.Equal(("tap", "None", token), (stored.PersonalAccessToken, stored.DefectType, stored.Token));
        Assert.Equal(connection.Token, token);
        Assert.Equal(new[] { ":pat", ":pat" }, host.AzureDevOps.Requests.Select(r => r.Authorization));
        var capabilities = host.Messages<UpdateConnectorCapabilities>();
        Assert.Equal(new[] { (connection.Id, UpdateMode.CreateOrUpdate, true), (connection.Id, UpdateMode.CreateOrUpdate, false) },
            capabilities.Select(c => (c.Id, c.UpdateMode, c.SyncDefects)));

        var read = Fields(await controller.GetConfiguration(connection.Id));
        Assert.Equal((AzureDevOpsServer.Url, "***", "Shop"), ((string)read["serverUrl"], (string)read["personalAccessToken"], (string)read["projectName"]));

        Assert.IsType<NoContentResult>(await controller.DeleteConfiguration(connection.Id));
        var cleared = host.Read(db => db.Connections.IgnoreQueryFilters().Single());
        Assert.Equal(("", "", "", "None", ""), (cleared.ServerUrl, cleared.PersonalAccessToken, cleared.ProjectName, cleared.DefectType, cleared.Token));
        var resaved = Fields(await controller.UpdateConfiguration(connection.Id, Form("pat")));
        Assert.NotEqual(token, (string)resaved["apiKey"]);
        Assert.Equal((string)resaved["apiKey"], host.Read(db => db.Connections.IgnoreQueryFilters().Single().Token));
        await Assert.ThrowsAsync<CustomNotFoundException>(() => controller.GetConfiguration(Guid.NewGuid()));
    }

    /// <summary>
    /// Blank settings are refused before anything is asked; a malformed URL, a refused token, an
    /// unknown project and an unreachable server each give their own configuration error.
    /// </summary>
    [Fact]
    public async Task Configuration_with_blank_settings_or_a_failing_ping_is_refused_with_its_reason()
    {
        await using var host = new AzureDevOpsTestHost();
        var connection = await AddConnectionAsync(host);
        using var tenant = host.AsTenant();
        var controller = host.Create<AzureDevOpsConnectorController>();

        var blank = await Assert.ThrowsAsync<CustomValidationException>(() => controller.UpdateConfiguration(connection.Id, Form("", serverUrl: "", projectName: "")));
        Assert.Equal(3, blank.Data.Count);
        Assert.Empty(host.AzureDevOps.Requests);

        async Task<string> Refusal(HttpStatusCode status, string serverUrl = AzureDevOpsServer.Url)
        {
            host.AzureDevOps.Answer = (_, _, _) => (status, "{}");
            return (await Assert.ThrowsAsync<ConnectorConfigurationException>(() => controller.UpdateConfiguration(connection.Id, Form("pat", serverUrl: serverUrl)))).Message;
        }

        Assert.Equal(UiPath.TestManagementHub.Common.Validators.ErrorCodes.Validation_ServerUrl_Malformed, await Refusal(HttpStatusCode.OK, "not a url"));
        Assert.Equal(UiPath.TestManagementHub.Common.Validators.ErrorCodes.Validation_AzureDevOpsConnector_Invalid_PersonalAccessToken, await Refusal(HttpStatusCode.NonAuthoritativeInformation));
        Assert.Equal(UiPath.TestManagementHub.Common.Validators.ErrorCodes.Validation_AzureDevOpsConnector_Invalid_PersonalAccessToken, await Refusal(HttpStatusCode.Unauthorized));
        Assert.Equal(UiPath.TestManagementHub.Common.Validators.ErrorCodes.Validation_AzureDevOpsConnector_Project_Or_ServerUrl_Wrong, await Refusal(HttpStatusCode.NotFound));
        Assert.Equal(UiPath.TestManagementHub.Common.Validators.ErrorCodes.Validation_AzureDevOpsConnector_Connection_Not_Reachable, await Refusal(HttpStatusCode.InternalServerError));
        Assert.Empty(host.Messages<UpdateConnectorCapabilities>());
    }

    private static JObject WorkItemEvent(string eventType, int id, string title, int rev = 1, string id2 = "e1", object fields = null) => JObject.FromObject(new
    {
        id = id2,
        eventType,
        resource = eventType == "workitem.updated"
            ? (object)new { id = 900 + rev, workItemId = id, rev, fields = fields ?? new { }, revision = new { id, rev, fields = new Dictionary<string, string> { ["System.Title"] = title } } }
            : new { id, rev, fields = fields ?? new Dictionary<string, string> { ["System.Title"] = title, ["System.Description"] = "as user" } },
        data = new { DisplayUrl = $"https://dev.azure.example/org/Shop/_workitems/edit/{id}" },
    });

    /// <summary>
    /// Work item events of the service hook on a connection's token become requirements: a new item
    /// is stored and announced, a change updates and announces it, a deletion removes it; test
    /// calls and connections without the requirement sync are ignored. The app links a requirement
    /// made from one and drops one it unlinks.
    /// </summary>
    [Fact]
    public async Task Requirement_webhook_creates_updates_and_deletes_the_work_item_requirements()
    {
        await using var host = new AzureDevOpsTestHost();
        var connection = await AddConnectionAsync(host);
        using var tenant = host.AsTenant();
        var controller = host.Create<AzureDevOpsWebHookController>();

        await controller.Requirement(connection.Token, WorkItemEvent("workitem.created", 12, "Login", id2: "d2d46fb1-dba5-403c-9373-427583f19e8c"));
        Assert.Empty(host.Read(db => db.Requirements.IgnoreQueryFilters().ToList()));
        Assert.IsType<NoContentResult>(await controller.Requirement(connection.Token, WorkItemEvent("workitem.created", 12, "Login")));

        var requirement = host.Read(db => db.Requirements.IgnoreQueryFilters().Single());
        Assert.Equal((connection.Id, "12", "1", host.ProjectId, host.TenantId), (requirement.ConnectionId, requirement.AzureDevOpsId, requirement.AzureDevOpsRevision, requirement.TmProjectId, requirement.TenantId));
        var created = Assert.Single(host.Messages<ConnectorRequirementCreated>());
        Assert.Equal((requirement.Id, "Login", "as user", host.ProjectId, "https://dev.azure.example/org/Shop/_workitems/edit/12"),
            (created.ConnectorRequirementId, created.Name, created.Description, created.ProjectId, created.ForeignReference));

        var tmRequirement = Guid.NewGuid();
        await host.Create<AzureDevOpsRequirementHandler>().Handle(new RequirementCreated { Id = tmRequirement, ConnectorRequirementId = requirement.Id });
        await controller.Requirement(connection.Token, WorkItemEvent("workitem.updated", 12, "Sign in", rev: 2));

        var stored = host.Read(db => db.Requirements.IgnoreQueryFilters().Single());
        Assert.Equal(("2", tmRequirement), (stored.AzureDevOpsRevision, stored.TmRequirementId));
        var updated = Assert.Single(host.Messages<ConnectorRequirementUpdated>());
        Assert.Equal((tmRequirement, requirement.Id, "Sign in", host.ProjectId), (updated.Id, updated.ConnectorRequirementId, updated.Name, updated.ProjectId));

        await controller.Requirement(connection.Token, WorkItemEvent("workitem.created", 13, "Logout"));
        var unlinked = host.Read(db => db.Requirements.IgnoreQueryFilters().Single(x => x.AzureDevOpsId == "13"));
        await host.Create<AzureDevOpsRequirementHandler>().Handle(new RequirementUnlinked { Id = Guid.NewGuid() });
        await host.Create<AzureDevOpsRequirementHandler>().Handle(new RequirementUnlinked { Id = Guid.NewGuid(), ConnectorRequirementId = unlinked.Id });
        Assert.Equal(new[] { "12" }, host.Read(db => db.Requirements.IgnoreQueryFilters().Select(x => x.AzureDevOpsId).ToList()));

        host.Capable = false;
        await controller.Requirement(connection.Token, WorkItemEvent("workitem.deleted", 12, "Sign in"));
        Assert.Single(host.Read(db => db.Requirements.IgnoreQueryFilters().ToList()));
        host.Capable = true;
        await controller.Requirement(connection.Token, WorkItemEvent("workitem.deleted", 12, "Sign in"));

        Assert.Empty(host.Read(db => db.Requirements.IgnoreQueryFilters().ToList()));
        var deleted = Assert.Single(host.Messages<ConnectorRequirementDeleted>());
        Assert.Equal((tmRequirement, requirement.Id), (deleted.Id, deleted.ConnectorRequirementId));
    }

    /// <summary>
    /// A test case work item that is changed before it was ever seen is ignored unless it is pushed
    /// to the app, when it is created; its automation fields are kept; an unknown token changes
    /// nothing.
    /// </summary>
    [Fact]
    public async Task Test_case_webhook_creates_an_unseen_work_item_only_when_it_is_pushed_to_the_app()
    {
        await using var host = new AzureDevOpsTestHost();
        var connection = await AddConnectionAsync(host);
        using var tenant = host.AsTenant();
        var controller = host.Create<AzureDevOpsWebHookController>();
        var automation = Guid.NewGuid();

        await controller.TestCase(connection.Token, WorkItemEvent("workitem.updated", 30, "Checkout"));
        await controller.TestCase(Guid.NewGuid().ToString(), WorkItemEvent("workitem.created", 31, "Cart"));
        Assert.Empty(host.Read(db => db.TestCases.IgnoreQueryFilters().ToList()));

        var pushed = WorkItemEvent("workitem.updated", 30, "Checkout", fields: new Dictionary<string, object> { ["uipath.pushtotmid"] = new { oldValue = "", newValue = "1" } });
        pushed["resource"]["revision"]["fields"]["uipath.automationid"] = automation.ToString();
        await controller.TestCase(connection.Token, pushed);
        await controller.TestCase(connection.Token, pushed);

        var testCase = host.Read(db => db.TestCases.IgnoreQueryFilters().Single());
        Assert.Equal((connection.Id, "30", host.ProjectId), (testCase.ConnectionId, testCase.AzureDevOpsId, testCase.TmProjectId));
        var created = Assert.Single(host.Messages<ConnectorTestCaseCreated>());
        Assert.Equal((testCase.Id, "Checkout", host.ProjectId), (created.ConnectorTestCaseId, created.Name, created.ProjectId));
        Assert.Equal(automation, testCase.AutomationId);
    }

    /// <summary>
    /// A test case made in the app from a work item is linked to it; a change of its automation is
    /// queued for the work item once, not when it is sent again; deleting it drops the link and
    /// queues clearing the automation.
    /// </summary>
    [Fact]
    public async Task Test_case_events_of_the_app_link_the_work_item_and_queue_its_automation_updates()
    {
        await using var host = new AzureDevOpsTestHost();
        var connection = await AddConnectionAsync(host);
        var testCase = await AddTestCaseAsync(host, connection.Id, "30", Guid.Empty);
        var tmTestCase = Guid.NewGuid();
        var automation = Guid.NewGuid();
        using var tenant = host.AsTenant();
        var handler = host.Create<AzureDevOpsTestCaseHandler>(host.TaskService);

        await handler.Handle(new TestCaseCreated { Id = Guid.NewGuid() });
        await handler.Handle(new TestCaseCreated { Id = tmTestCase, ConnectorTestCaseId = testCase.Id });
        Assert.Equal(tmTestCase, host.Read(db => db.TestCases.IgnoreQueryFilters().Single().TmTestCaseId));

        var update = new TestCaseUpdated { Id = tmTestCase, AutomationId = automation, AutomationProjectName = "Shop.Tests", AutomationTestCaseName = "Checkout" };
        await handler.Handle(update);
        await handler.Handle(update);
        await handler.Handle(new TestCaseDeleted { Id = tmTestCase, ConnectorTestCaseId = testCase.Id });

        Assert.Empty(host.Read(db => db.TestCases.IgnoreQueryFilters().ToList()));
        Assert.Equal(2, host.Tasks.Tasks.Count);
        var set = JObject.Parse(host.Tasks.Tasks[0].Arguments).ToObject<AzureDevOpsUpdateAutomationBackgroundTaskArgs>();
        Assert.Equal((connection.Id, "30", automation, "Shop.Tests", "Checkout"), (set.ConnectionId, set.TestCaseWorkItemId, set.AutomationId, set.AutomationProjectName, set.AutomationTestCaseName));
        var cleared = JObject.Parse(host.Tasks.Tasks[1].Arguments).ToObject<AzureDevOpsUpdateAutomationBackgroundTaskArgs>();
        Assert.Equal(("30", null), (cleared.TestCaseWorkItemId, cleared.AutomationId));
        Assert.All(host.Tasks.Tasks, t => Assert.Equal(host.TenantId, t.TenantId));
    }

    /// <summary>
    /// The queued automation update writes the automation fields onto the test case work item with
    /// the connection's token; for a connection that is gone it asks nothing.
    /// </summary>
    [Fact]
    public async Task Automation_task_writes_the_automation_onto_the_work_item()
    {
        await using var host = new AzureDevOpsTestHost();
        var connection = await AddConnectionAsync(host);
        var automation = Guid.NewGuid();
        using var tenant = host.AsTenant();
        var handler = host.Create<AzureDevOpsUpdateAutomationBackgroundTaskHandler>();

        var result = await handler.ExecuteAsync(new AzureDevOpsUpdateAutomationBackgroundTaskArgs
        {
            ConnectionId = connection.Id, TestCaseWorkItemId = "30", AutomationId = automation, AutomationProjectName = "Shop.Tests", AutomationTestCaseName = "Checkout",
        }, new AzureDevOpsBackgroundTask());
        await Assert.ThrowsAsync<CustomNotFoundException>(() => handler.ExecuteAsync(new AzureDevOpsUpdateAutomationBackgroundTaskArgs { ConnectionId = Guid.NewGuid() }, new AzureDevOpsBackgroundTask()));

        Assert.Same(BackgroundTaskResult.Ok, result);
        var (method, path, authorization, body) = Assert.Single(host.AzureDevOps.Requests);
        Assert.Equal(("PATCH", "/org/Shop/_apis/wit/workitems/30?api-version=5.0", ":pat"), (method, path, authorization));
        var fields = JArray.Parse(body).ToDictionary(op => (string)op["path"], op => (string)op["value"]);
        Assert.Equal((automation.ToString(), "Shop.Tests", "Checkout"), (fields["/fields/uipath.automationid"], fields["/fields/uipath.projectname"], fields["/fields/uipath.automationtestname"]));
    }

    /// <summary>
    /// A defect command queues the creation for the background under the caller's tenant and
    /// correlation, and reports the defect at once.
    /// </summary>
    [Fact]
    public async Task Defect_command_queues_its_creation_and_reports_it()
    {
        await using var host = new AzureDevOpsTestHost();
        var correlationId = Guid.NewGuid();
        var defectId = Guid.NewGuid();
        var linked = Guid.NewGuid();
        using (host.Accessor.SetScoped(c => c.WithTenant(host.TenantId, "acme").WithCorrelationId(correlationId)))
        {
            await host.Create<AzureDevOpsDefectHandler>(host.TaskService).Handle(new UiPath.TestManagementHub.Connectors.ConnectorContract.Commands.CreateConnectorDefect
            {
                Id = defectId, ProjectId = host.ProjectId, Name = "Login fails", TestCaseLogId = Guid.NewGuid(), LinkedRequirements = new[] { linked },
            });
        }

        var task = Assert.Single(host.Tasks.Tasks);
        Assert.Equal((correlationId, host.TenantId), (task.CorrelationId, task.TenantId));
        var args = JObject.Parse(task.Arguments).ToObject<AzureDevOpsCreateDefectBackgroundTaskArgs>();
        Assert.Equal((defectId, host.ProjectId, "Login fails", linked), (args.TmDefectId, args.TmProjectId, args.Name, args.LinkedTmRequirements.Single()));
        var synced = Assert.Single(host.Messages<ConnectorDefectSynced>());
        Assert.Equal((defectId, SyncStatus.Success), (synced.Id, synced.SyncStatus));
    }

    /// <summary>
    /// The queued task files the defect on each defect connection of the project: a bug with the
    /// description as HTML repro steps, or a work item of the connection's type; links it to the
    /// linked requirements of that connection, uploads the attachments and reports each outcome.
    /// </summary>
    [Fact]
    public async Task Defect_task_files_a_work_item_per_connection_links_it_and_reports_each_outcome()
    {
        await using var host = new AzureDevOpsTestHost();
        var bugs = await AddConnectionAsync(host, "Bug");
        var issues = await AddConnectionAsync(host, "Issue");
        host.CapableConnections.AddRange(new[] { bugs.Id, issues.Id });
        var linked = Guid.NewGuid();
        await AddRequirementAsync(host, bugs.Id, "12", linked);
        await AddRequirementAsync(host, issues.Id, "77", Guid.NewGuid());
        host.Attachments.Add(new AttachmentContentDto { FileName = "log.txt", Base64 = Convert.ToBase64String("trace"u8.ToArray()) });
        host.AzureDevOps.Answer = (method, path, _) => path switch
        {
            _ when path.StartsWith("/org/Shop/_apis/wit/workitems/$Bug") => (HttpStatusCode.OK, "{\"id\":\"42\",\"_links\":{\"html\":{\"href\":\"https://dev.azure.example/org/Shop/_workitems/edit/42\"}}}"),
            _ when path.StartsWith("/org/Shop/_apis/wit/attachments") => (HttpStatusCode.OK, "{\"url\":\"https://dev.azure.example/org/_apis/wit/attachments/a1\"}"),
            _ when method == "PATCH" => (HttpStatusCode.OK, "{\"id\":\"42\"}"),
            _ => (HttpStatusCode.BadRequest, "{}"),
        };
        var correlationId = Guid.NewGuid();
        const string description = "Login fails\nStarted: 10:00\nDuration: 5s\nDetails: [Orchestrator](https://orch.example/x)\n\n|Time|Message|\n|---|---|\n|10:00|<b>boom</b>|";

        BackgroundTaskResult result;
        using (host.AsTenant())
        {
            result = await host.Create<AzureDevOpsCreateDefectBackgroundTaskHandler>().ExecuteAsync(new AzureDevOpsCreateDefectBackgroundTaskArgs
            {
                Name = "Login fails", Description = description, TmDefectId = Guid.NewGuid(), TmProjectId = host.ProjectId, TmTestCaseLogId = Guid.NewGuid(), LinkedTmRequirements = new[] { linked },
            }, new AzureDevOpsBackgroundTask { CorrelationId = correlationId, TenantId = host.TenantId });
        }

        Assert.Same(BackgroundTaskResult.Ok, result);
        var synced = host.Messages<ConnectorDefectSynced>();
        Assert.Equal(new[] { (SyncStatus.Success, "42", "https://dev.azure.example/org/Shop/_workitems/edit/42"), (SyncStatus.Failed, null, null) },
            synced.OrderBy(s => s.SyncStatus).Select(s => (s.SyncStatus, s.Key, s.ExternalUrl)));
        Assert.All(synced, s => Assert.Equal(correlationId, s.CorrelationId));
        var requests = host.AzureDevOps.Requests;
        var bug = JArray.Parse(requests.Single(r => r.Path.Contains("$Bug")).Body).ToDictionary(op => (string)op["path"], op => (string)op["value"]);
        Assert.Equal("Login fails", bug["/fields/System.Title"]);
        Assert.StartsWith("Login fails<br/>Started: 10:00<br/>Duration: 5s<br/><a href=\"https://orch.example/x\">Details:  Orchestrator</a><br/><table", bug["/fields/Microsoft.VSTS.TCM.ReproSteps"]);
        Assert.Contains(">&lt;b&gt;boom&lt;/b&gt;</td></tr></table>", bug["/fields/Microsoft.VSTS.TCM.ReproSteps"]);
        Assert.Contains(requests, r => r.Path.StartsWith("/org/Shop/_apis/wit/workitems/$Issue"));
        var patches = requests.Where(r => r.Method == "PATCH").Select(r => (r.Path, JArray.Parse(r.Body).Single()["value"])).ToList();
        Assert.Equal(new[] { ("System.LinkTypes.Dependency-forward", "https://dev.azure.example/org/Shop/_apis/wit/workItems/12"), ("AttachedFile", "https://dev.azure.example/org/_apis/wit/attachments/a1") },
            patches.Select(p => ((string)p.Item2["rel"], (string)p.Item2["url"])));
        Assert.All(patches, p => Assert.StartsWith("/org/Shop/_apis/wit/workitems/42?", p.Path));
        Assert.Equal("trace", requests.Single(r => r.Path.StartsWith("/org/Shop/_apis/wit/attachments?fileName=log.txt")).Body);
    }

    private static IOrchestratorSharedService Orchestrator(bool executed) => Fake<IOrchestratorSharedService>.Create((method, _) => method switch
    {
        "GetTestCaseExecutionIdAndFolderKeysAsync" => Task.FromResult(executed ? new TestExecutionIdWithFolderKeysDto { TestCaseExecutionId = 5 } : null),
        "GetAssertionsByTestCaseLogAsync" => Task.FromResult<IEnumerable<TestCaseAssertionDto>>(new[] { new TestCaseAssertionDto { Id = 1, Message = "Total", Payload = "5", Succeeded = true } }),
        _ => throw new NotSupportedException(method),
    }).Service;

    /// <summary>
    /// A synchronized execution of the app is queued once per execution; when it has finished,
    /// the task makes a run per test plan of the linked test cases, a result per executed test
    /// case with its outcome, uploads the assertions log to it and completes the run; an execution
    /// still running asks nothing.
    /// </summary>
    [Fact]
    public async Task Finished_execution_is_pushed_as_test_runs_with_results_and_logs()
    {
        await using var host = new AzureDevOpsTestHost();
        var connection = await AddConnectionAsync(host);
        host.CapableConnections.Add(connection.Id);
        var executed = Guid.NewGuid();
        await AddTestCaseAsync(host, connection.Id, "30", executed);
        await AddTestCaseAsync(host, connection.Id, "31", Guid.NewGuid());
        var execution = new TestExecutionDto { Id = Guid.NewGuid(), Name = "Nightly", Description = "All", Status = TestExecutionStatus.Running };
        host.TestExecutions = Fake<ITestExecutionQueryService>.Create((_, _) => Task.FromResult(execution)).Service;
        host.TestCaseLogs = Fake<ITestCaseLogQueryService>.Create((_, _) => Task.FromResult<IEnumerable<TestCaseLogDto>>(new[]
        {
            new TestCaseLogDto { TestCaseId = executed, TestExecutionId = execution.Id, Result = Result.Failed, ExecutionEnd = new DateTime(2026, 1, 1, 10, 0, 0) },
        })).Service;
        host.Orchestrator = Orchestrator(executed: true);
        host.AzureDevOps.Answer = (method, path, _) => path switch
        {
            _ when path.StartsWith("/org/Shop/_apis/test/points") => (HttpStatusCode.OK, "{\"points\":[{\"id\":3,\"testPlan\":{\"id\":\"7\"}}]}"),
            _ when path.StartsWith("/org/Shop/_apis/test/runs?") => (HttpStatusCode.OK, "{\"id\":\"100\",\"plan\":{\"id\":\"7\"}}"),
            _ when path.StartsWith("/org/Shop/_apis/test/Runs/100/results?") => (HttpStatusCode.OK, "{\"count\":1,\"value\":[{\"id\":\"1000\",\"testRun\":{\"id\":\"100\"}}]}"),
            _ => (HttpStatusCode.OK, "{}"),
        };
        using var tenant = host.AsTenant();
        var message = new OrchestratorTestExecutionSynchronized { TestExecutionId = execution.Id, ProjectId = host.ProjectId, CorrelationId = Guid.NewGuid() };
        await host.Create<AzureDevOpsOrchestratorHandler>(host.TaskService).Handle(message);
        var task = Assert.Single(host.Tasks.Tasks);
        Assert.Equal((execution.Id.ToString(), message.CorrelationId, host.TenantId), (task.DeduplicationScope, task.CorrelationId, task.TenantId));
        var args = JObject.Parse(task.Arguments).ToObject<AzureDevOpsOrchestratorBackgroundTaskArgs>();
        var handler = host.Create<AzureDevOpsOrchestratorBackgroundTaskHandler>();

        await handler.ExecuteAsync(args, task);
        Assert.Empty(host.AzureDevOps.Requests);
        execution.Status = TestExecutionStatus.Finished;
        Assert.Same(BackgroundTaskResult.Ok, await handler.ExecuteAsync(args, task));

        var requests = host.AzureDevOps.Requests;
        Assert.Equal(new[] { "30" }, JObject.Parse(requests[0].Body)["pointsFilter"]["testcaseIds"].Select(t => (string)t));
        Assert.Equal("Nightly - Test run for plan - 7", (string)JObject.Parse(requests[1].Body)["name"]);
        var result = JArray.Parse(requests.Single(r => r.Path.StartsWith("/org/Shop/_apis/test/Runs/100/results?")).Body).Single();
        Assert.Equal(("Failed", "3", ""), ((string)result["outcome"], (string)result["testPoint"]["id"], (string)result["comment"]));
        var log = JObject.Parse(requests.Single(r => r.Path.StartsWith("/org/Shop/_apis/test/Runs/100/Results/1000/attachments")).Body);
        Assert.Equal(("Assertions.txt", "GeneralAttachment"), ((string)log["fileName"], (string)log["attachmentType"]));
        Assert.Equal("|Date|Message|Result|\n|01/01/2026 10:00:00|Total - 5|Success|", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)log["stream"])).Replace("\r", "").Trim());
        var completed = requests.Last();
        Assert.Equal(("PATCH", "Completed"), (completed.Method, (string)JObject.Parse(completed.Body)["state"]));
    }

    /// <summary>
    /// A data-driven test case gets one result for all its variations, with their counts as the
    /// comment, the earliest start and latest end; one whose execution the orchestrator doesn't
    /// know is reported not executed.
    /// </summary>
    [Fact]
    public async Task Data_driven_test_case_is_pushed_as_one_result_with_the_variation_counts()
    {
        await using var host = new AzureDevOpsTestHost();
        var connection = await AddConnectionAsync(host);
        host.CapableConnections.Add(connection.Id);
        var tmTestCase = Guid.NewGuid();
        await AddTestCaseAsync(host, connection.Id, "30", tmTestCase);
        var execution = new TestExecutionDto { Id = Guid.NewGuid(), Name = "Nightly", Status = TestExecutionStatus.Finished };
        host.TestExecutions = Fake<ITestExecutionQueryService>.Create((_, _) => Task.FromResult(execution)).Service;
        host.TestCaseLogs = Fake<ITestCaseLogQueryService>.Create((_, _) => Task.FromResult<IEnumerable<TestCaseLogDto>>(new[]
        {
            new TestCaseLogDto { TestCaseId = tmTestCase, VariationId = "a", Result = Result.Passed, ExecutionStart = new DateTime(2026, 1, 1, 10, 0, 0), ExecutionEnd = new DateTime(2026, 1, 1, 10, 1, 0) },
            new TestCaseLogDto { TestCaseId = tmTestCase, VariationId = "b", Result = Result.Failed, ExecutionStart = new DateTime(2026, 1, 1, 9, 0, 0), ExecutionEnd = new DateTime(2026, 1, 1, 11, 0, 0) },
            new TestCaseLogDto { TestCaseId = tmTestCase, VariationId = "c", Result = Result.Passed },
        })).Service;
        host.Orchestrator = Orchestrator(executed: false);
        host.AzureDevOps.Answer = (_, path, _) => path.StartsWith("/org/Shop/_apis/test/points")
            ? (HttpStatusCode.OK, "{\"points\":[{\"id\":3,\"testPlan\":{\"id\":\"7\"}}]}")
            : (HttpStatusCode.OK, "{\"id\":\"100\",\"plan\":{\"id\":\"7\"},\"count\":1,\"value\":[{\"id\":\"1000\",\"testRun\":{\"id\":\"100\"}}]}");
        using var tenant = host.AsTenant();

        await host.Create<AzureDevOpsOrchestratorBackgroundTaskHandler>().ExecuteAsync(new AzureDevOpsOrchestratorBackgroundTaskArgs { TmProjectId = host.ProjectId, TmTestExecutionId = execution.Id }, new AzureDevOpsBackgroundTask());

        var result = JArray.Parse(host.AzureDevOps.Requests.Single(r => r.Path.StartsWith("/org/Shop/_apis/test/Runs/100/results?")).Body).Single();
        Assert.Equal(("NotExecuted", "2 passed; 1 failed; 0 none"), ((string)result["outcome"], (string)result["comment"]));
        Assert.Equal((new DateTime(2026, 1, 1, 9, 0, 0), new DateTime(2026, 1, 1, 11, 0, 0)), ((DateTime)result["startedDate"], (DateTime)result["completedDate"]));
    }

    /// <summary>
    /// Defect figures of a bug connection come from the work item queries of its project, with a
    /// link to the critical defects query, which is made in the first root folder when missing; a
    /// connection filing other work items has none.
    /// </summary>
    [Fact]
    public async Task Defect_figures_are_counted_by_queries_with_a_link_to_the_critical_defects_query()
    {
        await using var host = new AzureDevOpsTestHost();
        var bugs = await AddConnectionAsync(host, "Bug");
        var issues = await AddConnectionAsync(host, "Issue");
        static string Items(int count) => new JObject { ["workItems"] = new JArray(Enumerable.Range(1, count).Select(i => new JObject { ["id"] = i })) }.ToString();
        host.AzureDevOps.Answer = (method, path, _) => path switch
        {
            _ when path.StartsWith("/org/Shop/_apis/wit/wiql") => (HttpStatusCode.OK, "WIQL"),
            _ when path.StartsWith("/org/Shop/_apis/wit/queries?$filter=Test Manager Critical Defects View") => (HttpStatusCode.OK, "{\"count\":0,\"value\":[]}"),
            _ when path.StartsWith("/org/Shop/_apis/wit/queries/?$depth=0") => (HttpStatusCode.OK, "{\"value\":[{\"id\":\"q0\",\"isFolder\":false},{\"id\":\"shared\",\"isFolder\":true}]}"),
            _ when method == "POST" && path.StartsWith("/org/Shop/_apis/wit/queries/shared?") => (HttpStatusCode.OK, "{\"id\":\"q1\",\"_links\":{\"html\":{\"href\":\"https://dev.azure.example/q1\"}}}"),
            _ => (HttpStatusCode.NotFound, "{}"),
        };
        var inner = host.AzureDevOps.Answer;
        host.AzureDevOps.Answer = (method, path, body) =>
        {
            var (status, json) = inner(method, path, body);
            if (json != "WIQL") return (status, json);
            var query = (string)JObject.Parse(body)["query"];
            return (status, Items(query.Contains("<> '1 - Critical'") ? 2 : query.Contains("= '1 - Critical'") ? 1 : query.Contains("<> 'Closed'") ? 3 : query.Contains("= 'Closed'") ? 4 : 7));
        };
        using var tenant = host.AsTenant();
        var service = host.Provider.GetRequiredService<IDefectKPIService>();

        var figures = await service.GetDefectKPIsAsync(bugs.Id);
        var none = await service.GetDefectKPIsAsync(issues.Id);

        Assert.Equal(("AzureDevOps", ConnectorKPIStatus.Success, 7, 1, 2, 3, 4, "https://dev.azure.example/q1"),
            (service.ConnectorType, figures.Status, figures.TotalDefects, figures.CriticalDefects, figures.ModerateDefects, figures.OpenDefects, figures.ClosedDefects, figures.CriticalDefectsLink));
        var created = JObject.Parse(host.AzureDevOps.Requests.Single(r => r.Path.StartsWith("/org/Shop/_apis/wit/queries/shared?")).Body);
        Assert.Equal(("Test Manager Critical Defects View", UiPath.TestManagementHub.AzureDevOps.Connector.Services.Impl.AzureDevOpsDefectKPIService.getAllCriticalOpenDefectsQuery), ((string)created["name"], (string)created["wiql"]));
        Assert.Equal(ConnectorKPIStatus.None, none.Status);
        Assert.Equal(8, host.AzureDevOps.Requests.Count);
    }

    /// <summary>
    /// The plugin registers its handlers for the app's events and the defect command, its mapping
    /// profiles, its task table and the handlers of the tasks it queues, behind the token policy.
    /// </summary>
    [Fact]
    public void Plugin_registers_its_handlers_profiles_and_tasks()
    {
        var builder = new RecordingPluginBuilder();

        new AzureDevOpsPluginInitializer().Initialize(builder);

        Assert.Equal(new[]
        {
            "ConnectorCreated", "ConnectorDeleted", "RequirementCreated", "RequirementDeleted", "RequirementUnlinked", "TestCaseCreated", "TestCaseDeleted", "TestCaseUpdated",
            "OrchestratorTestExecutionSynchronized", "CreateConnectorDefect:AzureDevOps",
        }, builder.Handlers);
        Assert.Equal(new[] { typeof(AzureDevOpsOrchestratorBackgroundTaskHandler), typeof(AzureDevOpsUpdateAutomationBackgroundTaskHandler), typeof(AzureDevOpsCreateDefectBackgroundTaskHandler) },
            builder.TaskHandlers);
        Assert.Equal(("BackgroundTasks", "tmazdevops", "AzureDevOpsTokenValid"), (builder.TaskTable, builder.TaskSchema, builder.Policy));
        var mapper = new MapperConfiguration(mc => builder.Profiles.ForEach(p => mc.AddProfile(p))).CreateMapper();
        var args = mapper.Map<AzureDevOpsOrchestratorBackgroundTaskArgs>(new OrchestratorTestExecutionSynchronized { TestExecutionId = Guid.NewGuid(), ProjectId = Guid.NewGuid() });
        Assert.NotEqual(Guid.Empty, args.TmTestExecutionId);
        Assert.Contains(builder.Services, s => s.ServiceType == typeof(IDefectKPIService) && s.ImplementationType == typeof(UiPath.TestManagementHub.AzureDevOps.Connector.Services.Impl.AzureDevOpsDefectKPIService));
    }

    /// <summary>
    /// The migrations, by version, make the connector's schema with its connection, requirement and
    /// test case tables and its task table, in the order that the scheduler checks.
    /// </summary>
    [Fact]
    public void Migrations_make_the_connector_schema_and_its_task_table_in_order()
    {
        var migrations = typeof(AzureDevOpsConnector).Assembly.GetTypes()
            .Where(t => typeof(IMigration).IsAssignableFrom(t) && !t.IsAbstract)
            .OrderBy(t => t.GetCustomAttributes(typeof(MigrationAttribute), false).Cast<MigrationAttribute>().Single().Version);
        var expressions = new List<IMigrationExpression>();
        foreach (var type in migrations)
        {
            var context = new MigrationContext(null, null, null);
            ((IMigration)Activator.CreateInstance(type)).GetUpExpressions(context);
            expressions.AddRange(context.Expressions);
        }

        Assert.Equal("tmazdevops", expressions.OfType<CreateSchemaExpression>().Single().SchemaName);
        Assert.Equal(new[] { "Connections", "Requirements", "TestCases" }, expressions.OfType<CreateTableExpression>().Select(t => t.TableName));
        Assert.Contains(expressions.OfType<CreateColumnExpression>(), c => (c.TableName, c.Column.Name, c.Column.IsNullable) == ("TestCases", "AutomationId", true));
        Assert.Contains(expressions.OfType<ExecuteSqlStatementExpression>(), e => e.SqlStatement.Contains("CREATE TABLE tmazdevops.BackgroundTasks("));
        BackgroundTaskMigrationValidator.Validate<AzureDevOpsBackgroundTask>(typeof(AzureDevOpsConnector).Assembly);
    }

    /// <summary>
    /// Records what the plugin registers, as the program's plugin builder receives it.
    /// </summary>
    private sealed class RecordingPluginBuilder : IPluginBuilder
    {
        public IServiceCollection Services { get; } = new ServiceCollection();
        public List<string> Handlers { get; } = new();
        public List<Type> TaskHandlers { get; } = new();
        public List<Profile> Profiles { get; } = new();
        public string TaskTable { get; private set; }
        public string TaskSchema { get; private set; }
        public string Policy { get; private set; }

        public IPluginBuilder AddEventHandler<TEvent, THandler>() where TEvent : UiPath.TestManagementHub.Common.Messaging.EventBase where THandler : class, IConnectorEventHandler<TEvent>
        {
            Handlers.Add(typeof(TEvent).Name);
            return this;
        }

        public IPluginBuilder AddCommandHandler<TCommand, THandler>(string domain) where TCommand : UiPath.TestManagementHub.Common.Messaging.DomainCommandBase where THandler : class, IConnectorCommandHandler<TCommand>
        {
            Handlers.Add($"{typeof(TCommand).Name}:{domain}");
            return this;
        }

        public IPluginBuilder AddControllers(Assembly assembly) => this;

        public IPluginBuilder AddTokenAuthorization<TTokenCheckService>(string validTokenPolicy) where TTokenCheckService : UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization.ITokenCheckService
        {
            Policy = validTokenPolicy;
            return this;
        }

        public IPluginBuilder AddDbContext<TDbContext>(Func<UiPath.TestManagementHub.Common.Services.IContextPropertiesProvider, DbContextOptions, TDbContext> dbContextInstanceFactory)
            where TDbContext : UiPath.TestManagementHub.Common.Database.DbContextBase => this;

        public IPluginBuilder AddHostedService<T>() where T : Microsoft.Extensions.Hosting.BackgroundService => this;

        public IPluginBuilder AddMapperProfile<TProfile>() where TProfile : Profile
        {
            Profiles.Add(Activator.CreateInstance<TProfile>());
            return this;
        }

        public IPluginBuilder AddBackgroundTasks<TTask>(string tableName, string schemaName) where TTask : class, IBackgroundTaskInfo, new()
        {
            (TaskTable, TaskSchema) = (tableName, schemaName);
            return this;
        }

        public void AddTaskHandler<T>() where T : class, IBackgroundTaskHandler => TaskHandlers.Add(typeof(T));
    }
}
