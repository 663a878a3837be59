using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Enterprise.Tests.P079;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Jira.Connector.BackgroundTasks;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.JiraCloud.Connector;
using UiPath.TestManagementHub.JiraCloud.Connector.BackgroundTasks;
using UiPath.TestManagementHub.JiraCloud.Connector.Controllers;
using UiPath.TestManagementHub.JiraCloud.Connector.Services.Impl;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using Xunit;

namespace Enterprise.Tests.P229;

public class JiraCloudBasicAuthConnectorTests
{
    private static string Basic(string user, string token) => "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(user + ":" + token));

    /// <summary>
    /// Saving checks the project with the user's API token, stores the token protected and keeps
    /// it when the form sends the mask back.
    /// </summary>
    [Fact]
    public async Task Configuration_is_checked_with_the_api_token_which_is_stored_protected()
    {
        await using var host = new JiraTestHost(new JiraCloudBasicAuthPluginInitializer());
        await host.ServeJiraAsync(request => request == "GET /rest/api/latest/project/SHOP" ? (200, JiraCloudOAuthConnectorTests.Project) : (404, ""));
        var connection = await host.AddConnectionAsync("JiraCloudBasicAuth", "");
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();
        var controller = ActivatorUtilities.CreateInstance<JiraCloudBasicAuthConnectorController>(scope.ServiceProvider);
        var form = JObject.FromObject(new { serverUrl = host.JiraUrl, username = "ann@acme", cloudApiToken = "t0ken", projectKey = "SHOP", defectType = "None" });

        var saved = (OkObjectResult)(await controller.UpdateConfiguration(connection.Id, form)).Result;
        form["cloudApiToken"] = "***";
        await controller.UpdateConfiguration(connection.Id, form);

        Assert.Equal(new[] { Basic("ann@acme", "t0ken"), Basic("ann@acme", "t0ken") }, host.JiraRequests.Select(r => r.Authorization));
        Assert.Equal(new[] { "serverUrl", "webUrl", "username", "cloudApiToken", "defectType", "projectKey", "apiKey" }, ((IEnumerable<FormFieldDto>)saved.Value).Select(f => f.Key));
        Assert.Equal("***", ((IEnumerable<FormFieldDto>)saved.Value).Single(f => f.Key == "cloudApiToken").DefaultValue);
        Assert.Equal("nek0t", host.Read(db => db.Connections.IgnoreQueryFilters().Single().CloudApiToken));
        Assert.All(host.Messages<UpdateConnectorCapabilities>(), c => Assert.False(c.SyncDefects));
    }

    /// <summary>
    /// The issue field is the editable custom field of that name, whatever its case; a standard
    /// field of the same name and an issue the server refuses give none.
    /// </summary>
    [Fact]
    public async Task Issue_field_is_the_editable_custom_field_of_that_name()
    {
        await using var host = new JiraTestHost(new JiraCloudBasicAuthPluginInitializer());
        await host.ServeJiraAsync(request => request switch
        {
            "GET /rest/api/latest/issue/SHOP-1/editmeta" => (200, """{"fields":{"automation":{"name":"UiPath Automation","key":"automation"},"customfield_9":{"name":"uipath automation","key":"customfield_9"}}}"""),
            _ => (404, ""),
        });
        var connection = await host.AddConnectionAsync("JiraCloudBasicAuth", host.JiraUrl, cloudApiToken: "nek0t");
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();
        var client = scope.ServiceProvider.GetRequiredService<JiraCloudBasicAuthApiClientFactory>()
            .CreateJiraApiClient(host.Provider.GetRequiredService<IMapper>().Map<JiraConfiguration>(connection));

        var field = await client.GetJiraIssueFieldAsync("SHOP-1", "UiPath Automation");

        Assert.Equal("customfield_9", field.Key);
        Assert.Null(await client.GetJiraIssueFieldAsync("SHOP-2", "UiPath Automation"));
        Assert.All(host.JiraRequests, r => Assert.Equal(Basic("ann", "t0ken"), r.Authorization));
    }

    [Fact]
    public async Task Links_to_jira_cloud_carry_the_origin_marker()
    {
        await using var host = new JiraTestHost(new JiraCloudBasicAuthPluginInitializer());
        await host.ServeJiraAsync(request => request switch
        {
            "GET /rest/api/latest/project/SHOP" => (200, JiraCloudOAuthConnectorTests.Project),
            "POST /rest/api/latest/issue/" => (201, """{"id":100,"key":"SHOP-1"}"""),
            "GET /rest/api/latest/issueLinkType/" => (200, """{"issueLinkTypes":[{"name":"Relates"}]}"""),
            _ when request.StartsWith("GET /rest/api/latest/search") => (200, """{"total":3}"""),
            _ => (404, ""),
        });
        var connection = await host.AddConnectionAsync("JiraCloudBasicAuth", host.JiraUrl, "https://acme.atlassian.net", cloudApiToken: "nek0t");
        host.DefectConnections.Add(connection.Id);
        using var tenant = host.AsTenant();
        using var scope = host.Provider.CreateScope();

        await scope.ServiceProvider.GetRequiredService<JiraCloudBasicAuthCreateDefectBackgroundTaskHandler>().ExecuteAsync(
            new JiraCreateDefectBackgroundTaskArgs { TmDefectId = Guid.NewGuid(), TmProjectId = host.ProjectId, Name = "Crash", Description = "Boom", LinkedRequirements = new List<Guid>(), TmTestCaseLogId = Guid.NewGuid() },
            new JiraBackgroundTask { CorrelationId = Guid.NewGuid() });
        var figures = await scope.ServiceProvider.GetRequiredService<IDefectKPIService>().GetDefectKPIsAsync(connection.Id);

        var synced = Assert.Single(host.Messages<ConnectorDefectSynced>());
        Assert.Equal((SyncStatus.Success, "https://acme.atlassian.net/browse/SHOP-1?atlOrigin=YOUR_ATL_ORIGIN_ID"), (synced.SyncStatus, synced.ExternalUrl));
        Assert.Equal(3, figures.TotalDefects);
        Assert.Equal("https://acme.atlassian.net/issues/?jql=project = SHOP AND type = Bug AND status != Closed AND priority = Highest&atlOrigin=YOUR_ATL_ORIGIN_ID", figures.CriticalDefectsLink);
    }
}
