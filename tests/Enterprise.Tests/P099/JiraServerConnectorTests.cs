using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using AutoMapper;
using Enterprise.Tests.P079;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Jira.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Jira.Connector.Domain;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Enums;
using UiPath.TestManagementHub.Jira.Connector.Persistence;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.JiraServer.Connector;
using UiPath.TestManagementHub.JiraServer.Connector.BackgroundTasks;
using UiPath.TestManagementHub.JiraServer.Connector.Controllers;
using UiPath.TestManagementHub.JiraServer.Connector.Services;
using UiPath.TestManagementHub.JiraServer.Connector.Services.Impl;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using Xunit;
using CreateConnectorDefect = UiPath.TestManagementHub.Connectors.ConnectorContract.Commands.CreateConnectorDefect;

namespace Enterprise.Tests.P099;

public class JiraServerConnectorTests
{
    private static string Basic(string user, string password) => "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(user + ":" + password));

    private static async Task<JiraTestHost> HostAsync(Func<string, (int, string)> answer)
    {
        var host = new JiraTestHost(new JiraServerPluginInitializer());
        await host.ServeJiraAsync(answer);
        return host;
    }

    private static IJiraServerApiClient Client(JiraTestHost host, IServiceScope scope, JiraConnectionEntity connection) => (IJiraServerApiClient)scope.ServiceProvider
        .GetRequiredService<JiraServerApiClientFactory>().CreateJiraApiClient(host.Provider.GetRequiredService<IMapper>().Map<JiraConfiguration>(connection));

    /// <summary>
    /// The app's connector events make and remove the Jira connection; events of other connector
    /// types are left to their plug-ins.
    /// </summary>
    [Fact]
    public async Task Connector_created_in_the_app_gets_a_connection_with_the_defaults_until_it_is_deleted()
    {
        await using var host = new JiraTestHost(new JiraServerPluginInitializer());
        using var tenant = host.AsTenant();
        var id = Guid.NewGuid();

        await host.PublishAsync(new ConnectorCreated { Id = id, Type = "Jira", ProjectId = host.ProjectId });
        await host.PublishAsync(new ConnectorCreated { Id = Guid.NewGuid(), Type = "JiraCloudOAuth", ProjectId = host.ProjectId });
        var created = host.Read(db => db.Connections.IgnoreQueryFilters().ToList());
        await host.PublishAsync(new ConnectorDeleted { Id = id, Type = "Jira" });

        var connection = Assert.Single(created);
        Assert.Equal((id, host.ProjectId, "None", "", host.TenantId), (connection.Id, connection.TmProjectId, connection.DefectType, connection.ServerUrl, connection.TenantId));
        Assert.Empty(host.Read(db => db.Connections.IgnoreQueryFilters().ToList()));
    }

    /// <summary>
    /// Saving checks the project on the server with the user's password, stores the password
    /// protected and tells the app that defects sync; the masked password sent back keeps it.
    /// </summary>
    [Fact]
    public async Task Configuration_is_checked_with_basic_auth_and_the_password_is_stored_protected()
    {
        await using var host = await HostAsync(request => request == "GET /rest/api/latest/project/SHOP" ? (200, P079.JiraCloudOAuthConnectorTests.Project) : (404, ""));
        var connection = await host.AddConnectionAsync("Jira", "");
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();
        var controller = ActivatorUtilities.CreateInstance<JiraServerConnectorController>(scope.ServiceProvider);
        var form = JObject.FromObject(new { serverUrl = host.JiraUrl, webUrl = "", username = "ann", password = "pa55", projectKey = "SHOP", defectType = "Bug" });

        var saved = (OkObjectResult)(await controller.UpdateConfiguration(connection.Id, form)).Result;
        form["password"] = "***";
        await controller.UpdateConfiguration(connection.Id, form);

        Assert.Equal(new[] { Basic("ann", "pa55"), Basic("ann", "pa55") }, host.JiraRequests.Select(r => r.Authorization));
        Assert.Equal("***", ((IEnumerable<FormFieldDto>)saved.Value).Single(f => f.Key == "password").DefaultValue);
        var stored = host.Read(db => db.Connections.IgnoreQueryFilters().Single());
        Assert.Equal(("55ap", EncryptionType.Key, host.JiraUrl), (stored.Password, stored.EncryptionType, stored.ServerUrl));
        Assert.Equal(new[] { (UpdateMode.CreateOrUpdate, true), (UpdateMode.CreateOrUpdate, true) },
            host.Messages<UpdateConnectorCapabilities>().Select(c => (c.UpdateMode, c.SyncDefects)));
        var missing = await Assert.ThrowsAsync<CustomValidationException>(() => controller.UpdateConfiguration(connection.Id, JObject.FromObject(new { serverUrl = host.JiraUrl, username = "ann", projectKey = "SHOP", defectType = "Bug" })));
        Assert.Contains(ErrorCodes.Validation_Password_Cannot_Be_Blank, missing.Message + string.Join(" ", missing.Data.Values.Cast<object>()));
    }

    [Fact]
    public async Task A_legacy_password_is_read_back_through_the_legacy_decryption()
    {
        await using var host = new JiraTestHost(new JiraServerPluginInitializer());
        var connection = await host.AddConnectionAsync("Jira", "http://127.0.0.1:1", password: "legacy:old");
        using (var db = host.Provider.CreateScope())
        {
            var context = db.ServiceProvider.GetRequiredService<JiraConnectorDbContext>();
            context.Connections.IgnoreQueryFilters().Single().EncryptionType = EncryptionType.Legacy;
            await context.SaveChangesAsync();
        }
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();

        var fields = await scope.ServiceProvider.GetRequiredService<IJiraServerConfigurationService>().GetConfigurationAsync(connection.Id);

        Assert.Equal("old", fields.Single(f => f.Key == "password").DefaultValue);
    }

    /// <summary>
    /// The automation field exists only where the issue's edit metadata lists it; an unknown issue
    /// and a field that cannot be edited are told apart.
    /// </summary>
    [Fact]
    public async Task Automation_field_is_looked_up_in_the_issue_edit_metadata_and_custom_fields_by_name()
    {
        await using var host = await HostAsync(request => request switch
        {
            "GET /rest/api/latest/issue/SHOP-1/editmeta" => (200, """{"fields":{"summary":{},"customfield_7":{"name":"UiPath Automation"}}}"""),
            "GET /rest/api/latest/issue/SHOP-2/editmeta" => (200, """{"fields":{"summary":{}}}"""),
            "GET /rest/api/latest/customFields?search=UiPath%20Automation" => (200, """{"values":[{"id":"customfield_7","name":"UiPath Automation"}]}"""),
            _ => (404, ""),
        });
        var connection = await host.AddConnectionAsync("Jira", host.JiraUrl, password: "55ap");
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();
        var client = Client(host, scope, connection);

        Assert.True(await client.UiPathAutomationExistsForIssueAsync("SHOP-1", "customfield_7"));
        var notEditable = await Assert.ThrowsAsync<HttpClientApiException>(() => client.UiPathAutomationExistsForIssueAsync("SHOP-2", "customfield_7"));
        var unknown = await Assert.ThrowsAsync<HttpClientApiException>(() => client.UiPathAutomationExistsForIssueAsync("SHOP-3", "customfield_7"));
        Assert.NotNull(await client.GetCustomFieldByNameAsync("UiPath Automation"));
        var noField = await Assert.ThrowsAsync<HttpClientApiException>(() => client.GetCustomFieldByNameAsync("Other"));

        Assert.Equal(ErrorCodes.ResponseError_JiraApi_Editable_CustomField_Not_Found, notEditable.Message);
        Assert.Equal(ErrorCodes.ResponseError_JiraApi_Issue_Not_Found + ": SHOP-3", unknown.Message);
        Assert.Equal((HttpStatusCode.NotFound, ErrorCodes.ResponseError_JiraApi_CustomFields_Not_Found), (noField.StatusCode, noField.Message));
        Assert.All(host.JiraRequests, r => Assert.Equal(Basic("ann", "pa55"), r.Authorization));
    }

    [Fact]
    public async Task Defect_command_queues_its_creation_and_reports_it_in_progress()
    {
        await using var host = new JiraTestHost(new JiraServerPluginInitializer());
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();
        var handler = (IConnectorCommandHandler<CreateConnectorDefect>)scope.ServiceProvider.GetRequiredService(host.CommandHandlers["Jira"]);
        var command = new CreateConnectorDefect { Id = Guid.NewGuid(), ProjectId = host.ProjectId, TestCaseLogId = Guid.NewGuid(), Name = "Crash", Description = "Boom", LinkedRequirements = new List<Guid>() };

        await handler.Handle(command);

        var queued = Assert.Single(host.Tasks.Calls);
        Assert.Equal((command.Id, command.TestCaseLogId), (((JiraCreateDefectBackgroundTaskArgs)queued.Args[0]).TmDefectId, ((JiraCreateDefectBackgroundTaskArgs)queued.Args[0]).TmTestCaseLogId));
        var reported = Assert.Single(host.Messages<ConnectorDefectSynced>());
        Assert.Equal((command.Id, SyncStatus.InProgress), (reported.Id, reported.SyncStatus));
    }

    /// <summary>
    /// The task creates the issue of the configured type, uploads the run's attachments, relates
    /// it to the requirements already in Jira and reports the link; an issue type the project
    /// lacks marks the defect failed.
    /// </summary>
    [Fact]
    public async Task Defect_task_creates_the_issue_uploads_attachments_links_requirements_and_reports_its_url()
    {
        await using var host = await HostAsync(request => request switch
        {
            "GET /rest/api/latest/project/SHOP" => (200, P079.JiraCloudOAuthConnectorTests.Project),
            "POST /rest/api/latest/issue/" => (201, """{"id":100,"key":"SHOP-9"}"""),
            "POST /rest/api/latest/issue/SHOP-9/attachments" => (200, "[]"),
            "GET /rest/api/latest/issueLinkType/" => (200, """{"issueLinkTypes":[{"name":"Relates"},{"name":"Blocks"}]}"""),
            "POST /rest/api/latest/issueLink/" => (201, ""),
            _ => (404, ""),
        });
        var connection = await host.AddConnectionAsync("Jira", host.JiraUrl, "http://jira.example/", password: "55ap");
        var requirement = Guid.NewGuid();
        using (var scope = host.Provider.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<JiraConnectorDbContext>();
            db.Requirements.Add(new JiraRequirementEntity { ConnectionId = connection.Id, JiraId = 5, JiraKey = "SHOP-5", TmRequirementId = requirement, TmProjectId = host.ProjectId, TenantId = host.TenantId });
            await db.SaveChangesAsync();
        }
        host.DefectConnections.Add(connection.Id);
        host.Attachments.Add(new AttachmentContentDto { FileName = "log.txt", Base64 = Convert.ToBase64String(new byte[] { 1, 2 }) });
        using var tenant = host.AsTenant();
        using var taskScope = host.Provider.CreateScope();
        var task = taskScope.ServiceProvider.GetRequiredService<JiraServerCreateDefectBackgroundTaskHandler>();
        var defect = Guid.NewGuid();

        var result = await task.ExecuteAsync(new JiraCreateDefectBackgroundTaskArgs { TmDefectId = defect, TmProjectId = host.ProjectId, Name = "Crash", Description = "Boom", LinkedRequirements = new[] { requirement, Guid.NewGuid() }, TmTestCaseLogId = Guid.NewGuid() },
            new JiraBackgroundTask { CorrelationId = Guid.NewGuid() });

        Assert.Equal(BackgroundTaskResult.Ok, result);
        var issue = JObject.Parse(host.JiraRequests.Single(r => r.Request == "POST /rest/api/latest/issue/").Body);
        Assert.Equal(("7", "10", "Crash"), ((string)issue["fields"]["project"]["id"], (string)issue["fields"]["issuetype"]["id"], (string)issue["fields"]["summary"]));
        Assert.Contains(host.JiraRequests, r => r.Request == "POST /rest/api/latest/issue/SHOP-9/attachments" && r.Body.Contains("log.txt"));
        var link = JObject.Parse(host.JiraRequests.Single(r => r.Request == "POST /rest/api/latest/issueLink/").Body);
        Assert.Equal("Relates", (string)link["type"]["Name"]);
        Assert.Contains("SHOP-5", link.ToString());
        var synced = Assert.Single(host.Messages<ConnectorDefectSynced>());
        Assert.Equal((defect, SyncStatus.Success, "SHOP-9", "http://jira.example/browse/SHOP-9"), (synced.Id, synced.SyncStatus, synced.Key, synced.ExternalUrl));
        var stored = host.Read(db => db.Defects.IgnoreQueryFilters().Single());
        Assert.Equal(("SHOP-9", 100), (stored.JiraKey, stored.JiraId));

        using (var db = host.Provider.CreateScope())
        {
            var context = db.ServiceProvider.GetRequiredService<JiraConnectorDbContext>();
            context.Connections.IgnoreQueryFilters().Single().DefectType = "Story";
            await context.SaveChangesAsync();
        }
        using var laterScope = host.Provider.CreateScope();
        await laterScope.ServiceProvider.GetRequiredService<JiraServerCreateDefectBackgroundTaskHandler>().ExecuteAsync(
            new JiraCreateDefectBackgroundTaskArgs { TmDefectId = Guid.NewGuid(), TmProjectId = host.ProjectId, Name = "Other", Description = "Boom", LinkedRequirements = new List<Guid>(), TmTestCaseLogId = Guid.NewGuid() },
            new JiraBackgroundTask { CorrelationId = Guid.NewGuid() });
        Assert.Equal(SyncStatus.Failed, host.Messages<ConnectorDefectSynced>()[1].SyncStatus);
        Assert.Single(host.JiraRequests, r => r.Request == "POST /rest/api/latest/issue/");
    }

    /// <summary>
    /// The counts come from one search each; the critical defects link opens the same query on
    /// the web URL.
    /// </summary>
    [Fact]
    public async Task Defect_figures_are_counted_on_the_server_with_a_link_to_the_critical_ones()
    {
        await using var host = await HostAsync(request =>
        {
            var jql = Uri.UnescapeDataString(request.Split("jql=").Last()).Replace('+', ' ');
            var total = (jql.Contains("priority = \"Highest\"") ? 1 : 0) + (jql.Contains("priority != \"Highest\"") ? 2 : 0) + (jql.Contains("status = \"Closed\"") ? 4 : 0)
                + (jql.Contains("status != \"Closed\"") ? 8 : 0);
            return request.StartsWith("GET /rest/api/latest/search?maxResults=0") ? (200, $$"""{"total":{{total}}}""") : (404, "");
        });
        var connection = await host.AddConnectionAsync("Jira", host.JiraUrl, "http://jira.example", password: "55ap");
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();
        var kpis = scope.ServiceProvider.GetRequiredService<IDefectKPIService>();

        var figures = await kpis.GetDefectKPIsAsync(connection.Id);

        Assert.Equal("Jira", kpis.ConnectorType);
        Assert.Equal((0, 9, 10, 8, 4), (figures.TotalDefects, figures.CriticalDefects, figures.ModerateDefects, figures.OpenDefects, figures.ClosedDefects));
        Assert.Equal("http://jira.example/issues/?jql=project = SHOP AND type = Bug AND status != Closed AND priority = Highest", figures.CriticalDefectsLink);
        Assert.Equal(5, host.JiraRequests.Count);
    }
}
