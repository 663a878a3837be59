using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Operations;
using UiPath.TestManagementHub.Operations.Persistence;
using UiPath.TestManagementHub.SimpleServiceBus.Messages;
using Xunit;

namespace Enterprise.Tests.P231;

[CollectionDefinition(nameof(WebApiProgramTests), DisableParallelization = true)]
[Collection(nameof(WebApiProgramTests))]
public class WebApiProgramTests
{
    [Fact]
    public async Task ServerInfo_AnswersAnonymousCallersWithTheVersion()
    {
        var host = await WebApiHost.SharedAsync();

        var response = await host.Client.GetAsync("/api/serverinfo");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var body = JObject.Parse(await response.Content.ReadAsStringAsync());
        Assert.Equal(typeof(UiPath.TestManagementHub.WebAPI.Program).Assembly.GetName().Version.ToString(), (string)body["version"]);
    }

    [Fact]
    public async Task PublicConfig_AnswersOnlyTheListedKeys()
    {
        var host = await WebApiHost.SharedAsync();

        var listed = JObject.Parse(await host.Client.GetStringAsync("/api/serverinfo/publicconfig?key=%20Basic:FrontendUrl%20"));
        var secret = JObject.Parse(await host.Client.GetStringAsync("/api/serverinfo/publicconfig?key=Security:DataEncryptionKey"));

        Assert.Equal("http://localhost", (string)listed["value"]);
        Assert.Equal(JTokenType.Null, secret["value"].Type);
    }

    [Fact]
    public async Task Authorization_RefusesCallersWithoutCredentialsOrWithAForeignToken()
    {
        var host = await WebApiHost.SharedAsync();

        var anonymous = await host.Client.GetAsync("/api/users");
        var foreign = new HttpRequestMessage(HttpMethod.Post, "/api/taskcaptureattachment/httpbodystreamuploader")
        {
            Headers = { Authorization = new AuthenticationHeaderValue("Bearer", TaskCaptureToken("another-application-key-0123456789-xyz")) }
        };
        var foreignResponse = await host.Client.SendAsync(foreign);

        Assert.Equal((HttpStatusCode.Unauthorized, HttpStatusCode.Unauthorized), (anonymous.StatusCode, foreignResponse.StatusCode));
    }

    [Fact]
    public async Task Authorization_LetsTheHubsOwnTaskCaptureTokenThrough()
    {
        var host = await WebApiHost.SharedAsync();

        var request = new HttpRequestMessage(HttpMethod.Post, "/api/taskcaptureattachment/httpbodystreamuploader")
        {
            Headers = { Authorization = new AuthenticationHeaderValue("Bearer", TaskCaptureToken(WebApiHost.TaskCaptureKey)) },
            Content = new ByteArrayContent(new byte[] { 1, 2, 3 })
        };
        var response = await host.Client.SendAsync(request);

        // Past the IsTaskCapture policy and the version-1 sunset filter, the action refuses the
        // upload that lacks its extrainfo header.
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.True(response.Headers.Contains("Sunset"));
    }

    [Fact]
    public async Task HealthChecks_LiveAnswersWhileReadyReportsTheUnreachableDatabase()
    {
        var host = await WebApiHost.SharedAsync();

        var live = await host.Client.GetAsync("/api/health/live");
        var ready = await host.Client.GetAsync("/api/health/ready");

        Assert.Equal(HttpStatusCode.OK, live.StatusCode);
        Assert.Equal(HttpStatusCode.ServiceUnavailable, ready.StatusCode);
        Assert.Equal("Unhealthy", await ready.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task PathBase_ServesTheApiUnderTheConfiguredBase()
    {
        var host = await WebApiHost.SharedAsync();

        var response = await host.Client.GetAsync("/tm/api/serverinfo");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
    }

    [Fact]
    public async Task Swagger_DocumentsEachVersionWithDeprecationAndPermissions()
    {
        var host = await WebApiHost.SharedAsync();

        var v1 = JObject.Parse(await host.Client.GetStringAsync("/swagger/v1/swagger.json"));
        var v2 = JObject.Parse(await host.Client.GetStringAsync("/swagger/v2/swagger.json"));

        var v1Operations = v1["paths"].Children<JProperty>().SelectMany(path => path.Value.Children<JProperty>()).Select(op => op.Value).ToList();
        Assert.Contains(v1Operations, op => (bool?)op["deprecated"] == true);
        var v2Operations = v2["paths"].Children<JProperty>().SelectMany(path => path.Value.Children<JProperty>()).Select(op => op.Value).ToList();
        Assert.Contains(v2Operations, op => ((string)op["description"])?.Contains("Required permissions: IsLicensedUser") == true);
    }

    [Fact]
    public async Task FeatureFlags_ComeFromTheSettingsAndSignalRNeedsTheCloud()
    {
        var host = await WebApiHost.SharedAsync();

        var flags = host.Services.GetRequiredService<IFeatureFlagService>();

        Assert.True(flags.IsEnabled(Feature.ReExecution));
        Assert.False(flags.IsEnabled(Feature.SignalR));
        Assert.False(flags.IsEnabled(Feature.PendingExecution));
    }

    [Fact]
    public async Task Plugins_TheConnectorsOfTheFolderAddTheirTokenPolicies()
    {
        var host = await WebApiHost.SharedAsync();

        var policies = host.Services.GetRequiredService<IAuthorizationPolicyProvider>();

        Assert.NotNull(await policies.GetPolicyAsync("XRayTokenValid"));
        Assert.NotNull(await policies.GetPolicyAsync("QtestTokenValid"));
        Assert.Null(await policies.GetPolicyAsync("NoSuchConnectorTokenValid"));
    }

    [Fact]
    public async Task OperationsLog_KeepsEachRawMessageOfTheBus()
    {
        var host = await WebApiHost.SharedAsync();
        var logger = host.Services.GetServices<ISubscriberRegistrar>().OfType<LoggedMessageHandler>().Single();
        var correlationId = Guid.NewGuid();

        await logger.Handle(new RawMessage { CorrelationId = correlationId, Timestamp = DateTime.UtcNow, MessageType = "Some.Event", SerializedMessage = "{\"id\":1}" });

        using var check = host.Services.GetRequiredService<OperationsDbContext>();
        var logged = Assert.Single(check.LoggedMessages.Where(message => message.CorrelationId == correlationId).ToList());
        Assert.Equal(("Some.Event", "{\"id\":1}"), (logged.MessageType, logged.SerializedMessage));
    }

    internal static string TaskCaptureToken(string key)
    {
        var handler = new JwtSecurityTokenHandler();
        var token = handler.CreateToken(new SecurityTokenDescriptor
        {
            Subject = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Role, "TaskCapture"), new Claim("tm.tid", Guid.NewGuid().ToString()) }),
            Expires = DateTime.UtcNow.AddHours(1),
            SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(Encoding.ASCII.GetBytes(key)), SecurityAlgorithms.HmacSha256Signature)
        });
        return handler.WriteToken(token);
    }
}
