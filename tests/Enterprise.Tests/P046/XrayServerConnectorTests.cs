using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Enterprise.Tests.P112;
using Enterprise.Tests.P189;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.JiraServer.Connector.Services;
using UiPath.TestManagementHub.JiraServer.Connector.Services.Impl;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.XRay.Connector.Persistence;
using UiPath.TestManagementHub.XrayServer.Connector;
using UiPath.TestManagementHub.XrayServer.Connector.Controllers;
using UiPath.TestManagementHub.XrayServer.Connector.Handler;
using Xunit;

namespace Enterprise.Tests.P046;

public class XrayServerConnectorTests
{
    internal static XRayTestHost ServerHost() => new(s => s
        .AddTransient<IJiraServerApiClient, JiraServerApiClient>()
        .AddTransient<JiraServerApiClientFactory>()
        .AddSingleton<IMaskingService, NoMask>(), new XrayServerPluginInitializer());

    internal static string Basic(string user, string secret) => "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + secret));

    private static async Task<Guid> CreateConnectorAsync(XRayTestHost host)
    {
        var id = Guid.NewGuid();
        await host.InScopeAsync(async s =>
        {
            var handler = s.GetRequiredService<XrayServerConnectionHandler>();
            await handler.Handle(new ConnectorCreated { Id = Guid.NewGuid(), Type = "XrayCloud", ProjectId = host.ProjectId });
            await handler.Handle(new ConnectorCreated { Id = id, Type = "XrayServer", ProjectId = host.ProjectId });
        });
        return id;
    }

    private static Task<ActionResult<IEnumerable<FormFieldDto>>> SaveAsync(XRayTestHost host, Guid id, object settings) =>
        host.InScopeAsync(s => ActivatorUtilities.CreateInstance<XrayServerConnectorController>(s).CreateConfiguration(id, JObject.FromObject(settings)));

    /// <summary>
    /// The plug-in makes the connection for a new Xray Server connector (and none for another type);
    /// its settings are kept once Jira finds the project and Xray accepts the same basic login; a
    /// masked password sent back keeps the stored one.
    /// </summary>
    [Fact]
    public async Task Settings_are_saved_once_jira_and_xray_accept_the_login()
    {
        await using var host = ServerHost();
        await host.ServeAsync((_, path) => (200, path.EndsWith("/project/XR") ? "{\"id\":\"1\",\"key\":\"XR\"}" : "[]"));
        var id = await CreateConnectorAsync(host);

        var saved = await SaveAsync(host, id, new { serverUrl = host.Url, username = "ann", password = "secret", projectKey = "XR" });
        await SaveAsync(host, id, new { serverUrl = host.Url, username = "ann", password = "***", projectKey = "XR" });

        var fields = ((IEnumerable<FormFieldDto>)((OkObjectResult)saved.Result).Value).ToDictionary(f => f.Key, f => f.DefaultValueAsString);
        Assert.Equal(("ann", "secret", "XR"), (fields["username"], fields["password"], fields["projectKey"]));
        Assert.False(string.IsNullOrEmpty(fields["apiKey"]));
        Assert.Equal(new[] { "GET /rest/api/latest/project/XR", "GET /rest/raven/1.0/api/settings/teststatuses" }, host.Requests.Take(2).Select(r => r.Method + " " + r.PathAndQuery));
        Assert.All(host.Requests, r => Assert.Equal(Basic("ann", "secret"), r.Authorization));
        var stored = await host.InScopeAsync(s => s.GetRequiredService<XRayConnectorDbContext>().Connections.ToListAsync());
        Assert.Equal((id, "terces", ConnectorType.XrayServer), (stored.Single().Id, stored.Single().Password, stored.Single().Type));
        Assert.Contains("XRayTokenValid", host.TokenPolicies);
        Assert.Contains(typeof(XrayServerConnectorController), host.Controllers);
    }

    [Fact]
    public async Task Settings_that_xray_refuses_raise_a_configuration_error()
    {
        await using var host = ServerHost();
        await host.ServeAsync((_, path) => path.Contains("/raven/") ? (401, "no") : (200, "{\"id\":\"1\",\"key\":\"XR\"}"));
        var id = await CreateConnectorAsync(host);

        var error = await Assert.ThrowsAsync<ConnectorConfigurationException>(() => SaveAsync(host, id, new { serverUrl = host.Url, username = "ann", password = "bad", projectKey = "XR" }));

        Assert.StartsWith("401", error.Message);
    }

    private sealed class NoMask : IMaskingService
    {
        public SettingDto Mask(SettingDto setting) => setting;
        public IEnumerable<FormFieldDto> Mask(IEnumerable<FormFieldDto> formFields) => formFields;
    }
}
