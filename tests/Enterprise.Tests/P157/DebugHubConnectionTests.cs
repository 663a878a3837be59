using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Executor.Debugger.Client.SignalR.Services;
using UiPath.Service.Api;
using Xunit;

namespace Enterprise.Tests.P157
{
    /// <summary>
    /// Two peers (the designer and the executor's agent) connected through a local hub that relays
    /// each command to the other peer, as the server's debug hub does.
    /// </summary>
    public class DebugHubConnectionTests : IAsyncLifetime
    {
        public class RelayHub : Hub, IDebugHub
        {
            public Task SendCommand(string commandType, string jsonCommand) => Clients.Others.SendAsync(commandType, jsonCommand);
        }

        private class AgentOperations : IStudioAgentOperations
        {
            public SignalRConnectionSettings Settings { get; set; }
            public ConcurrentQueue<GetAccessTokenStudioArgs> TokenRequests { get; } = new();

            public Task<string> GetAccessToken(GetAccessTokenStudioArgs args, System.Threading.CancellationToken cancellationToken = default)
            {
                TokenRequests.Enqueue(args);
                return Task.FromResult("token" + TokenRequests.Count);
            }

            public Task<SignalRConnectionSettings> GetSignalRConnectionSettings(ClientProcessMessage message, System.Threading.CancellationToken cancellationToken = default) =>
                Task.FromResult(Settings);

            public Task<ServiceFeed[]> GetActivityFeeds(StudioAgentMessage message, System.Threading.CancellationToken cancellationToken = default) =>
                throw new NotSupportedException();
        }

        private class HubClient : IDebugHubClient
        {
            public Func<ExecutorCommandType, string, Task> OnCommand { get; set; }
            public TaskCompletionSource<(ExecutorCommandType Type, string Json)> Received { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

            public Task OnExecuteCommandAsync(ExecutorCommandType commandType, string jsonCommand)
            {
                Received.TrySetResult((commandType, jsonCommand));
                return OnCommand?.Invoke(commandType, jsonCommand) ?? Task.CompletedTask;
            }

            public Task OnDisconnectedAsync(Exception exception) => Task.CompletedTask;
        }

        private WebApplication _app;
        private string _hubUrl;
        private readonly List<DebugHubConnection> _connections = new();

        public async Task InitializeAsync()
        {
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            builder.Services.AddSignalR(o => o.MaximumReceiveMessageSize = 64 * 1024);
            _app = builder.Build();
            _app.MapHub<RelayHub>("/debug");
            await _app.StartAsync();
            _hubUrl = _app.Urls.First() + "/debug";
        }

        public async Task DisposeAsync()
        {
            foreach (var connection in _connections)
            {
                await connection.DisconnectAsync();
            }
            await _app.DisposeAsync();
        }

        private async Task<(DebugHubConnection Connection, HubClient Client, AgentOperations Operations)> ConnectAsync(int transports, bool skipNegotiation)
        {
            var operations = new AgentOperations { Settings = new SignalRConnectionSettings { Transports = transports, SkipNegotiation = skipNegotiation } };
            var connection = new DebugHubConnection(new AccessTokenProvider(operations), operations, new ExecutorCommandSplitter(), new ExecutorCommandJoiner());
            var client = new HubClient();
            connection.HubClient = client;
            _connections.Add(connection);
            await connection.ConnectAsync(_hubUrl);
            return (connection, client, operations);
        }

        [Fact]
        public async Task LargeCommandGoesInPartsOverWebSocketsAndArrivesWhole()
        {
            var studio = await ConnectAsync(transports: 1, skipNegotiation: true);
            var agent = await ConnectAsync(transports: 1, skipNegotiation: true);
            studio.Connection.UseCommandSplitting = true;

            var argument = new string('x', 40_000);
            await studio.Connection.SendCommandAsync(ExecutorCommandType.EvaluateExpression, new ExecutorCommand<string> { Id = 7, Argument1 = argument });

            var (type, json) = await agent.Client.Received.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(ExecutorCommandType.EvaluateExpression, type);
            var command = JsonConvert.DeserializeObject<ExecutorCommand<string>>(json);
            Assert.Equal(7, command.Id);
            Assert.Equal(argument, command.Argument1);
            // The first token of a connection is always a fresh one.
            Assert.True(studio.Operations.TokenRequests.First().Refresh);
        }

        [Fact]
        public async Task CommandWaitsForThePeersReplyAndItsForwardedException()
        {
            // Long polling alone: negotiation can't be skipped, whatever the settings say.
            var studio = await ConnectAsync(transports: 4, skipNegotiation: true);
            var agent = await ConnectAsync(transports: 4, skipNegotiation: true);
            var studioExecutor = new SignalrCommandExecutor(studio.Connection);
            var agentExecutor = new SignalrCommandExecutor(agent.Connection);
            studio.Client.OnCommand = (_, json) =>
            {
                studioExecutor.SetCommandResult(JsonConvert.DeserializeObject<ExecutorCommand<Exception>>(json));
                return Task.CompletedTask;
            };
            agent.Client.OnCommand = (type, json) => agentExecutor.ExecuteForwardExceptionAsync(type, json,
                () => type == ExecutorCommandType.Stop ? throw new InvalidOperationException("No job to stop") : Task.CompletedTask);

            Assert.Null(await studioExecutor.ExecuteWaitResultAsync<Exception>(ExecutorCommandType.Continue, new ExecutorCommand()));
            var error = await Assert.ThrowsAnyAsync<Exception>(() => studioExecutor.ExecuteWaitResultAsync<Exception>(ExecutorCommandType.Stop, new ExecutorCommand()));
            Assert.Equal("No job to stop", error.GetBaseException().Message);
        }
    }
}
