using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using CreateConnectorDefect = UiPath.TestManagementHub.Connectors.ConnectorContract.Commands.CreateConnectorDefect;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Jira.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Jira.Connector.Domain;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.JiraCloudOAuth.Connector;
using UiPath.TestManagementHub.JiraCloudOAuth.Connector.BackgroundTasks;
using UiPath.TestManagementHub.JiraCloudOAuth.Connector.Controllers;
using UiPath.TestManagementHub.JiraCloudOAuth.Connector.Services.Impl;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using Xunit;

namespace Enterprise.Tests.P079;

public class JiraCloudOAuthConnectorTests
{
    internal const string Project = """{"id":7,"key":"SHOP","issueTypes":[{"id":3,"name":"Task"},{"id":10,"name":"Bug"}]}""";
    private const string SiteUrl = "https://acme.atlassian.net";
    private const string GatewayUrl = "https://api.atlassian.com/ex/jira/c1";

    private static JiraCloudOAuthConnectorController Controller(IServiceScope scope) => ActivatorUtilities.CreateInstance<JiraCloudOAuthConnectorController>(scope.ServiceProvider);

    private static async Task<JiraConnectionEntity> AuthorizedConnectionAsync(JiraTestHost host, DateTime validTill, string tokens = """{"access_token":"at1","refresh_token":"rt1"}""")
    {
        var connection = await host.AddConnectionAsync("JiraCloudOAuth", GatewayUrl, SiteUrl);
        using var scope = host.Provider.CreateScope();
        await scope.ServiceProvider.GetRequiredService<IJiraConnectionSecretService>().CreateOrUpdateAsync(new CreateOrUpdateJiraConnectionSecret
        {
            ConnectionId = connection.Id, Secret = tokens, ValidTill = validTill,
        });
        return connection;
    }

    /// <summary>
    /// The form is saved unchecked and keeps the connector off; the authorization trades the code
    /// for the user's tokens (kept protected), finds the site of the web URL among those the token
    /// reaches, checks the project through the gateway and turns the connector on.
    /// </summary>
    [Fact]
    public async Task Authorization_trades_the_code_finds_the_site_and_turns_the_saved_connector_on()
    {
        await using var host = new JiraTestHost(new JiraCloudOAuthPluginInitializer());
        await host.ServeJiraAsync(request => request switch
        {
            "POST /oauth/token" => (200, """{"access_token":"at1","refresh_token":"rt1","expires_in":3600}"""),
            "GET /oauth/token/accessible-resources" => (200, """[{"id":"other","url":"https://other.atlassian.net"},{"id":"c1","url":"https://ACME.atlassian.net/"}]"""),
            "GET /ex/jira/c1/rest/api/latest/project/SHOP" => (200, Project),
            _ => (404, ""),
        });
        var connectorId = Guid.NewGuid();
        var user = Guid.NewGuid();
        using var tenant = host.AsTenant(user);
        await host.PublishAsync(new ConnectorCreated { Id = connectorId, Type = "JiraCloudOAuth", ProjectId = host.ProjectId });
        await host.PublishAsync(new ConnectorCreated { Id = Guid.NewGuid(), Type = "JiraCloudBasicAuth", ProjectId = host.ProjectId });
        using var scope = host.Provider.CreateScope();
        var form = JObject.FromObject(new { webUrl = SiteUrl, projectKey = "SHOP", defectType = "Bug" });

        var saved = (OkObjectResult)(await Controller(scope).UpdateConfiguration(connectorId, form)).Result;
        Assert.Empty(host.JiraRequests);
        Assert.IsType<NoContentResult>(await Controller(scope).AuthorizeConnector(connectorId, new ConnectorAuthorizationDto { AuthSecret = "c0de" }));

        Assert.Equal(new[] { "webUrl", "defectType", "projectKey", "apiKey" }, ((IEnumerable<FormFieldDto>)saved.Value).Select(f => f.Key));
        Assert.Equal(new[] { "POST /oauth/token", "GET /oauth/token/accessible-resources", "GET /ex/jira/c1/rest/api/latest/project/SHOP" }, host.JiraRequests.Select(r => r.Request));
        var grant = JObject.Parse(host.JiraRequests[0].Body);
        Assert.Equal(("authorization_code", "c0de", "app", "app-secret", "https://tmh/callback"),
            ((string)grant["grant_type"], (string)grant["code"], (string)grant["client_id"], (string)grant["client_secret"], (string)grant["redirect_uri"]));
        Assert.Equal(new[] { "Bearer at1", "Bearer at1" }, host.JiraRequests.Skip(1).Select(r => r.Authorization));
        Assert.Equal(GatewayUrl, host.Read(db => db.Connections.IgnoreQueryFilters().Single(c => c.Id == connectorId).ServerUrl));
        var secret = host.Read(db => db.ConnectionSecrets.IgnoreQueryFilters().Single());
        Assert.Equal((connectorId, user), (secret.ConnectionId, secret.TMUserId));
        Assert.Equal("rt1", (string)JObject.Parse(new string(secret.Secret.Reverse().ToArray()))["refresh_token"]);
        Assert.True(secret.ValidTill > DateTime.UtcNow.AddMinutes(50));
        Assert.Equal(new[] { UpdateMode.Delete, UpdateMode.CreateOrUpdate }, host.Messages<UpdateConnectorCapabilities>().Select(c => c.UpdateMode));
    }

    [Fact]
    public async Task Authorization_for_a_web_url_that_the_token_does_not_reach_is_refused_and_nothing_is_turned_on()
    {
        await using var host = new JiraTestHost(new JiraCloudOAuthPluginInitializer());
        await host.ServeJiraAsync(request => request switch
        {
            "POST /oauth/token" => (200, """{"access_token":"at1","refresh_token":"rt1","expires_in":3600}"""),
            "GET /oauth/token/accessible-resources" => (200, """[{"id":"other","url":"https://other.atlassian.net"}]"""),
            _ => (404, ""),
        });
        var connection = await host.AddConnectionAsync("JiraCloudOAuth", "", SiteUrl);
        using var tenant = host.AsTenant(Guid.NewGuid());
        using var scope = host.Provider.CreateScope();

        var refused = await Assert.ThrowsAsync<HttpClientApiException>(() => Controller(scope).AuthorizeConnector(connection.Id, new ConnectorAuthorizationDto { AuthSecret = "c0de" }));

        Assert.Equal((System.Net.HttpStatusCode.PreconditionFailed, ErrorCodes.Validation_JiraApi_Incorrect_ServerUrl), (refused.StatusCode, refused.Message));
        Assert.Equal("", host.Read(db => db.Connections.IgnoreQueryFilters().Single().ServerUrl));
        Assert.Empty(host.Messages<UpdateConnectorCapabilities>());
    }

    /// <summary>
    /// An access token about to expire is renewed with the refresh token (rotated); a refused
    /// refresh means the session expired, and a user without tokens is not authorized.
    /// </summary>
    [Fact]
    public async Task An_expiring_access_token_is_refreshed_and_a_refused_refresh_asks_to_authorize_again()
    {
        await using var host = new JiraTestHost(new JiraCloudOAuthPluginInitializer());
        var refreshes = 0;
        await host.ServeJiraAsync(request => request switch
        {
            "POST /oauth/token" => ++refreshes == 1 ? (200, """{"access_token":"at2","refresh_token":"rt2","expires_in":0}""") : (400, """{"error":"invalid_grant"}"""),
            "GET /ex/jira/c1/rest/api/latest/project/SHOP" => (200, Project),
            _ => (404, ""),
        });
        var user = Guid.NewGuid();
        using var tenant = host.AsTenant(user);
        var connection = await AuthorizedConnectionAsync(host, DateTime.UtcNow.AddMinutes(4));
        using var scope = host.Provider.CreateScope();
        var configuration = host.Provider.GetRequiredService<IMapper>().Map<JiraConfiguration>(connection);
        var client = scope.ServiceProvider.GetRequiredService<JiraCloudOAuthApiClientFactory>().CreateJiraApiClient(configuration);

        Assert.Equal(7, (await client.GetProjectByPrefixAsync("SHOP")).Id);
        var expired = await Assert.ThrowsAsync<HttpClientApiException>(() => client.GetProjectByPrefixAsync("SHOP"));

        var grants = host.JiraRequests.Where(r => r.Request == "POST /oauth/token").Select(r => JObject.Parse(r.Body)).ToList();
        Assert.Equal(new[] { ("refresh_token", "rt1"), ("refresh_token", "rt2") }, grants.Select(g => ((string)g["grant_type"], (string)g["refresh_token"])));
        Assert.Equal("Bearer at2", host.JiraRequests.Single(r => r.Request.StartsWith("GET")).Authorization);
        Assert.Equal((System.Net.HttpStatusCode.Unauthorized, ErrorCodes.Validation_JiraCloudOAuth_Session_Expired), (expired.StatusCode, expired.Message));
        using (host.AsTenant(Guid.NewGuid()))
        {
            var stranger = await Assert.ThrowsAsync<HttpClientApiException>(() => client.GetProjectByPrefixAsync("SHOP"));
            Assert.Equal(ErrorCodes.Validation_JiraCloudOAuth_User_Unauthorized, stranger.Message);
        }
    }

    /// <summary>
    /// The defect command needs exactly one defect connection in the project, and one that can
    /// still read its project; only then is the creation queued and reported in progress.
    /// </summary>
    [Fact]
    public async Task A_defect_is_queued_only_for_the_single_defect_connection_that_can_still_reach_jira()
    {
        await using var host = new JiraTestHost(new JiraCloudOAuthPluginInitializer());
        await host.ServeJiraAsync(request => request == "GET /ex/jira/c1/rest/api/latest/project/SHOP" ? (200, Project) : (404, ""));
        using var tenant = host.AsTenant(Guid.NewGuid());
        var command = new CreateConnectorDefect { Id = Guid.NewGuid(), ProjectId = host.ProjectId, TestCaseLogId = Guid.NewGuid(), Name = "Crash", Description = "Boom", LinkedRequirements = new List<Guid>() };
        using var scope = host.Provider.CreateScope();
        var handler = (IConnectorCommandHandler<CreateConnectorDefect>)scope.ServiceProvider.GetRequiredService(host.CommandHandlers["JiraCloudOAuth"]);

        var none = await Assert.ThrowsAsync<CustomInvalidOperationException>(() => handler.Handle(command));
        var connection = await host.AddConnectionAsync("JiraCloudOAuth", GatewayUrl, SiteUrl);
        host.DefectConnections.Add(connection.Id);
        var unauthorized = await Assert.ThrowsAsync<ConnectorUnauthorizedException>(() => handler.Handle(command));
        Assert.Empty(host.Tasks.Calls);
        using (var secrets = host.Provider.CreateScope())
        {
            await secrets.ServiceProvider.GetRequiredService<IJiraConnectionSecretService>().CreateOrUpdateAsync(new CreateOrUpdateJiraConnectionSecret
            {
                ConnectionId = connection.Id, Secret = """{"access_token":"at1"}""", ValidTill = DateTime.UtcNow.AddHours(1),
            });
        }
        await handler.Handle(command);

        Assert.Contains("0", none.Message);
        Assert.Equal(ErrorCodes.Validation_JiraCloudOAuth_User_Unauthorized, unauthorized.Message);
        var queued = Assert.Single(host.Tasks.Calls);
        var args = Assert.IsType<JiraCreateDefectBackgroundTaskArgs>(queued.Args[0]);
        Assert.Equal((command.Id, host.ProjectId, "Crash"), (args.TmDefectId, args.TmProjectId, args.Name));
        Assert.Equal(SyncStatus.InProgress, Assert.Single(host.Messages<ConnectorDefectSynced>()).SyncStatus);
    }

    [Fact]
    public async Task A_created_defect_links_to_its_issue_on_the_site_with_the_origin_marker()
    {
        await using var host = new JiraTestHost(new JiraCloudOAuthPluginInitializer());
        await host.ServeJiraAsync(request => request switch
        {
            "GET /ex/jira/c1/rest/api/latest/project/SHOP" => (200, Project),
            "POST /ex/jira/c1/rest/api/latest/issue/" => (201, """{"id":100,"key":"SHOP-1"}"""),
            "GET /ex/jira/c1/rest/api/latest/issueLinkType/" => (200, """{"issueLinkTypes":[{"name":"Relates"}]}"""),
            _ => (404, ""),
        });
        var user = Guid.NewGuid();
        using var tenant = host.AsTenant(user);
        var connection = await AuthorizedConnectionAsync(host, DateTime.UtcNow.AddHours(1));
        host.DefectConnections.Add(connection.Id);
        using var scope = host.Provider.CreateScope();
        var task = scope.ServiceProvider.GetRequiredService<JiraCloudOAuthCreateDefectBackgroundTaskHandler>();

        await task.ExecuteAsync(new JiraCreateDefectBackgroundTaskArgs { TmDefectId = Guid.NewGuid(), TmProjectId = host.ProjectId, Name = "Crash", Description = "Boom", LinkedRequirements = new List<Guid>(), TmTestCaseLogId = Guid.NewGuid() },
            new JiraBackgroundTask { CorrelationId = Guid.NewGuid(), UserId = user });

        var synced = Assert.Single(host.Messages<ConnectorDefectSynced>());
        Assert.Equal((SyncStatus.Success, "SHOP-1"), (synced.SyncStatus, synced.Key));
        Assert.Equal(SiteUrl + "/browse/SHOP-1?atlOrigin=eyJpIjoiYTQ2OTA5OGU1MTM4NDk2NTk0ODM3YjcyOTVmZTdkNDIiLCJwIjoiamlyYS11aXBhdGgtaW50In0", synced.ExternalUrl);
        Assert.Equal("Bearer at1", host.JiraRequests.Single(r => r.Request.StartsWith("POST")).Authorization);
    }
}
