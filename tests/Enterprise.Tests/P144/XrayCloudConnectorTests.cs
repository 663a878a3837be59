using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Enterprise.Tests.P046;
using Enterprise.Tests.P189;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.JiraCloud.Connector.Services;
using UiPath.TestManagementHub.JiraCloud.Connector.Services.Impl;
using UiPath.TestManagementHub.JiraServer.Connector.Services;
using UiPath.TestManagementHub.JiraServer.Connector.Services.Impl;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.XRay.Connector.Persistence;
using UiPath.TestManagementHub.XrayCloud.Connector;
using UiPath.TestManagementHub.XrayCloud.Connector.Controllers;
using UiPath.TestManagementHub.XrayCloud.Connector.Handler;
using UiPath.TestManagementHub.XrayServer.Connector;
using Xunit;

namespace Enterprise.Tests.P144;

/// <summary>
/// The cloud plug-in loaded with the server plug-in, whose shared Xray registrations it relies on,
/// in the plug-in manager's order of priority.
/// </summary>
public class XrayCloudConnectorTests
{
    private static XRayTestHost CloudHost() => new(s => s
        .AddTransient<IJiraServerApiClient, JiraServerApiClient>()
        .AddTransient<JiraServerApiClientFactory>()
        .AddTransient<IJiraCloudBasicAuthApiClient, JiraCloudBasicAuthApiClient>()
        .AddTransient<JiraCloudBasicAuthApiClientFactory>()
        .AddSingleton(P112.Fake<IMaskingService>.Create((_, args) => args[0]).Service), new XrayCloudPluginInitializer(), new XrayServerPluginInitializer());

    private static async Task<Guid> CreateConnectorAsync(XRayTestHost host)
    {
        var id = Guid.NewGuid();
        await host.InScopeAsync(s => s.GetRequiredService<XrayCloudConnectionHandler>().Handle(new ConnectorCreated { Id = id, Type = "XrayCloud", ProjectId = host.ProjectId }));
        return id;
    }

    private static Task<ActionResult<IEnumerable<FormFieldDto>>> SaveAsync(XRayTestHost host, Guid id, string clientSecret) =>
        host.InScopeAsync(s => ActivatorUtilities.CreateInstance<XrayCloudConnectorController>(s).CreateConfiguration(id, JObject.FromObject(new
        {
            serverUrl = host.Url, username = "ann@acme.example", cloudApiToken = "jira-token", clientId = "cid", clientSecret, projectKey = "XC"
        })));

    /// <summary>
    /// Jira Cloud finds the project with the user's API token, and Xray Cloud, at the configured
    /// URL, gives a token for the client id and secret; both secrets are stored protected and shown
    /// in the form as given.
    /// </summary>
    [Fact]
    public async Task Settings_are_saved_once_jira_cloud_and_xray_cloud_accept_them()
    {
        await using var host = CloudHost();
        await host.ServeAsync((_, path) => (200, path.EndsWith("/authenticate") ? "\"tok\"" : "{\"id\":\"1\",\"key\":\"XC\"}"));
        var id = await CreateConnectorAsync(host);

        var saved = await SaveAsync(host, id, "cs");

        var fields = ((IEnumerable<FormFieldDto>)((OkObjectResult)saved.Result).Value).ToDictionary(f => f.Key, f => f.DefaultValueAsString);
        Assert.Equal(("jira-token", "cid", "cs"), (fields["cloudApiToken"], fields["clientId"], fields["clientSecret"]));
        Assert.Equal(new[] { "GET /rest/api/latest/project/XC", "POST /api/v2/authenticate" }, host.Requests.Select(r => r.Method + " " + r.PathAndQuery));
        Assert.Equal(XrayServerConnectorTests.Basic("ann@acme.example", "jira-token"), host.Requests[0].Authorization);
        var credentials = JObject.Parse(host.Requests[1].Body);
        Assert.Equal(("cid", "cs"), ((string)credentials["client_id"], (string)credentials["client_secret"]));
        var stored = await host.InScopeAsync(s => s.GetRequiredService<XRayConnectorDbContext>().Connections.SingleAsync());
        Assert.Equal(("nekot-arij", "sc", ConnectorType.XrayCloud), (stored.CloudApiToken, stored.ClientSecret, stored.Type));
    }

    [Fact]
    public async Task A_client_secret_that_xray_cloud_refuses_raises_a_configuration_error()
    {
        await using var host = CloudHost();
        await host.ServeAsync((_, path) => path.EndsWith("/authenticate") ? (401, "{\"error\":\"bad\"}") : (200, "{\"id\":\"1\",\"key\":\"XC\"}"));
        var id = await CreateConnectorAsync(host);

        var error = await Assert.ThrowsAsync<ConnectorConfigurationException>(() => SaveAsync(host, id, "wrong"));

        Assert.Equal(ErrorCodes.Validation_XRayConnector_Client_Id_Or_Secret_Incorrect, error.Message);
    }
}
