using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Azure.SignalR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.SignalR;
using UiPath.TestManagementHub.SignalR.Abstractions.SignalREvents;
using UiPath.TestManagementHub.SignalR.Dispatchers;
using UiPath.TestManagementHub.SignalR.EventHandlers;
using UiPath.TestManagementHub.SignalR.Hubs;
using Xunit;

namespace Enterprise.Tests.P038;

public class SignalRTests
{
    private sealed class Flags : IFeatureFlagService
    {
        private readonly bool _signalR;
        public Flags(bool signalR) => _signalR = signalR;
        public bool IsEnabled(Feature toggleName) => toggleName == Feature.SignalR && _signalR;
        public IDictionary<Feature, bool> GetFeatureFlags(IEnumerable<Feature> features) => features.ToDictionary(f => f, IsEnabled);
    }

    private sealed class HeaderAuthentication : AuthenticationHandler<AuthenticationSchemeOptions>
    {
        public HeaderAuthentication(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
            : base(options, logger, encoder) { }

        protected override Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            if (Request.Headers["X-Test-User"].Count == 0)
            {
                return Task.FromResult(AuthenticateResult.NoResult());
            }
            var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, Request.Headers["X-Test-User"].ToString()) }, Scheme.Name);
            return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), Scheme.Name)));
        }
    }

    private static async Task<IHost> StartAsync(bool signalR, SignalRConfiguration configuration)
    {
        var host = new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
            .ConfigureServices(services =>
            {
                services.AddLogging();
                services.AddSingleton<IFeatureFlagService>(new Flags(signalR));
                services.AddSingleton(Options.Create(configuration));
                services.AddRouting();
                services.AddAuthentication("Test").AddScheme<AuthenticationSchemeOptions, HeaderAuthentication>("Test", _ => { });
                services.AddAuthorization();
                services.AddSignalRServices();
            })
            .Configure(app =>
            {
                app.UseRouting();
                app.UseAuthentication();
                app.UseAuthorization();
                app.UseSignalR(app.ApplicationServices);
            })).Build();
        await host.StartAsync();
        return host;
    }

    private static SignalRConfiguration SelfHosted(bool skipNegotiation = false) =>
        new() { AzureSignalREnabled = false, SkipNegotiation = skipNegotiation };

    [Fact]
    public async Task SubscribedBrowserReceivesStatusEventsOfItsExecutionUntilItUnsubscribes()
    {
        using var host = await StartAsync(true, SelfHosted());
        var server = host.GetTestServer();
        var connection = new HubConnectionBuilder()
            .WithUrl(new Uri(server.BaseAddress, SignalRConstants.HubEndpoints.Browser), options =>
            {
                options.Transports = HttpTransportType.LongPolling;
                options.HttpMessageHandlerFactory = _ => server.CreateHandler();
                options.Headers["X-Test-User"] = "alice";
            })
            .Build();
        var received = Channel.CreateUnbounded<string>();
        connection.On<string>(nameof(TestExecutionStatusUpdateEvent), payload => received.Writer.TryWrite(payload));
        await connection.StartAsync();
        try
        {
            await connection.InvokeAsync(nameof(SignalRHub.Subscribe), "execution-1");
            var handler = host.Services.GetRequiredService<ISignalREventHandler>();

            await handler.NotifyConsumersAsync(new TestExecutionStatusUpdateEvent { ExecutionId = "execution-2", Status = SignalRConstants.Status.Started });
            await handler.NotifyConsumersAsync(new TestExecutionStatusUpdateEvent { ExecutionId = "execution-1", Status = SignalRConstants.Status.Running });

            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            var payload = JsonDocument.Parse(await received.Reader.ReadAsync(timeout.Token)).RootElement;
            Assert.Equal("execution-1", payload.GetProperty("ExecutionId").GetString());
            Assert.Equal("Running", payload.GetProperty("Status").GetString());

            await connection.InvokeAsync(nameof(SignalRHub.Unsubscribe), "execution-1");
            await handler.NotifyConsumersAsync(new TestExecutionStatusUpdateEvent { ExecutionId = "execution-1", Status = SignalRConstants.Status.Finished });
            await Task.Delay(300);
            Assert.False(received.Reader.TryRead(out _));
        }
        finally
        {
            await connection.DisposeAsync();
        }
    }

    [Fact]
    public async Task HubRefusesAnUnauthenticatedBrowser()
    {
        using var host = await StartAsync(true, SelfHosted());
        var response = await host.GetTestClient().PostAsync(SignalRConstants.HubEndpoints.Browser + "/negotiate?negotiateVersion=1", null);
        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
    }

    [Fact]
    public async Task SkipNegotiationOffersWebSocketsOnly()
    {
        using var host = await StartAsync(true, SelfHosted(skipNegotiation: true));
        var request = new HttpRequestMessage(HttpMethod.Post, SignalRConstants.HubEndpoints.Browser + "/negotiate?negotiateVersion=1");
        request.Headers.Add("X-Test-User", "alice");
        var body = JsonDocument.Parse(await (await host.GetTestClient().SendAsync(request)).Content.ReadAsStringAsync()).RootElement;
        var transports = body.GetProperty("availableTransports").EnumerateArray().Select(t => t.GetProperty("transport").GetString()).ToArray();
        Assert.Equal(new[] { "WebSockets" }, transports);
    }

    [Fact]
    public async Task FeatureOffRegistersNoHubAndDispatchesNothing()
    {
        using var host = await StartAsync(false, SelfHosted());
        Assert.Null(host.Services.GetService<ISignalREventDispatcher>());
        await host.Services.GetRequiredService<ISignalREventHandler>()
            .NotifyConsumersAsync(new TestExecutionStatusUpdateEvent { ExecutionId = "execution-1" });

        var request = new HttpRequestMessage(HttpMethod.Post, SignalRConstants.HubEndpoints.Browser + "/negotiate?negotiateVersion=1");
        request.Headers.Add("X-Test-User", "alice");
        Assert.Equal(HttpStatusCode.NotFound, (await host.GetTestClient().SendAsync(request)).StatusCode);
    }

    [Fact]
    public void AzureSignalRTakesTheConfiguredConnection()
    {
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<IConfiguration>(new ConfigurationBuilder().Build());
        services.AddSingleton<IFeatureFlagService>(new Flags(true));
        services.AddSingleton(Options.Create(new SignalRConfiguration
        {
            AzureSignalRConnectionString = "Endpoint=http://127.0.0.1:1;AccessKey=a2V5;Version=1.0;",
            AzureSignalRConnectionCount = 2,
        }));
        services.AddSignalRServices();

        using var provider = services.BuildServiceProvider();
        var options = provider.GetRequiredService<IOptions<ServiceOptions>>().Value;
        Assert.Equal("Endpoint=http://127.0.0.1:1;AccessKey=a2V5;Version=1.0;", options.ConnectionString);
        Assert.Equal(2, options.InitialHubServerConnectionCount);
        Assert.Equal(ServerStickyMode.Preferred, options.ServerStickyMode);
    }

    private sealed class FailingHubContext : IHubContext<SignalRHub>, IHubClients, IClientProxy
    {
        public int Sends;
        IHubClients IHubContext<SignalRHub>.Clients => this;
        IGroupManager IHubContext<SignalRHub>.Groups => throw new NotSupportedException();
        public Task SendCoreAsync(string method, object[] args, CancellationToken cancellationToken = default)
        {
            Sends++;
            throw new InvalidOperationException("connection lost");
        }
        IClientProxy IHubClients<IClientProxy>.Group(string groupName) => this;
        IClientProxy IHubClients<IClientProxy>.All => this;
        IClientProxy IHubClients<IClientProxy>.AllExcept(IReadOnlyList<string> excludedConnectionIds) => this;
        IClientProxy IHubClients<IClientProxy>.Client(string connectionId) => this;
        IClientProxy IHubClients<IClientProxy>.Clients(IReadOnlyList<string> connectionIds) => this;
        IClientProxy IHubClients<IClientProxy>.GroupExcept(string groupName, IReadOnlyList<string> excludedConnectionIds) => this;
        IClientProxy IHubClients<IClientProxy>.Groups(IReadOnlyList<string> groupNames) => this;
        IClientProxy IHubClients<IClientProxy>.User(string userId) => this;
        IClientProxy IHubClients<IClientProxy>.Users(IReadOnlyList<string> userIds) => this;
    }

    [Fact]
    public async Task DispatcherRetriesAFailingSendThenLogsInsteadOfThrowing()
    {
        var hub = new FailingHubContext();
        var dispatcher = new SignalREventDispatcher(hub, NullLogger<ISignalREventDispatcher>.Instance);

        await dispatcher.DispatchAsync(new TestExecutionStatusUpdateEvent { ExecutionId = "execution-1" });

        Assert.Equal(3, hub.Sends);
    }
}
