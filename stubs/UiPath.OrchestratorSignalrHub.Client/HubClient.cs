// Stand-in for the server hub's client library (not served here), written from the packaging
// agent's calls: the connection to the server's SignalR hub over which an agent and its peer
// exchange commands by name, each command's body as JSON (a command the agent takes is a hub
// method of that name with the JSON; a command goes out through the hub's SendCommand(name, json));
// the command executor; the commands' ids and the participant that an agent announces. The hub
// itself, on the server, is not here. Large commands are not split here.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using UiPath.OrchestratorSignalrHub.Client.Models;

namespace UiPath.OrchestratorSignalrHub.Client.Models
{
    public class ExecutorCommand
    {
        public int Id { get; set; }
    }

    public class ExecutorCommand<T> : ExecutorCommand
    {
        public T Argument1 { get; set; }
    }

    /// <summary>What an agent tells its peer of itself: the protocol version it speaks and its own version.</summary>
    public class Participant
    {
        public Version ProtocolVersion { get; set; }

        public string ApplicationVersion { get; set; }

        public static Participant Create(Version protocolVersion) => new Participant
        {
            ProtocolVersion = protocolVersion,
            ApplicationVersion = Assembly.GetEntryAssembly()?.GetName().Version?.ToString(),
        };
    }
}

namespace UiPath.OrchestratorSignalrHub.Client.Services
{
    /// <summary>Takes the commands that the hub delivers, and the end of the connection.</summary>
    public interface IDebugHubClient
    {
        Task OnExecuteCommandAsync(string commandName, string jsonCommand);

        Task OnDisconnectedAsync(Exception exception);
    }

    public interface IDebugHubConnection
    {
        bool UseCommandSplitting { get; set; }

        IDebugHubClient HubClient { get; set; }

        Task ConnectAsync(string hubUrl, CancellationToken cancellationToken = default);

        Task SendCommandAsync(string commandName, ExecutorCommand command = null, CancellationToken cancellationToken = default);
    }

    public interface ISignalrCommandExecutor
    {
        Task ExecuteAsync(string commandName, ExecutorCommand command, CancellationToken cancellationToken = default);

        /// <summary>Runs the command; a command with an id is answered with that id and, when it failed, the error's message.</summary>
        Task ExecuteForwardExceptionAsync(string commandName, string jsonCommand, Func<Task> execute);
    }

    /// <summary>The hub connection; its access token is asked anew (refreshed) for each new connection.</summary>
    public class DebugHubConnection : IDebugHubConnection
    {
        private readonly Func<bool, Task<string>> _accessToken;
        private readonly IEnumerable<string> _commandNames;
        private HubConnection _connection;
        private bool _newConnection;

        public DebugHubConnection(Func<bool, Task<string>> accessToken, IEnumerable<string> commandNames)
        {
            _accessToken = accessToken;
            _commandNames = commandNames;
        }

        public bool UseCommandSplitting { get; set; }

        public IDebugHubClient HubClient { get; set; }

        public async Task ConnectAsync(string hubUrl, CancellationToken cancellationToken = default)
        {
            if (_connection?.State == HubConnectionState.Connected)
                return;
            _newConnection = true;
            _connection = new HubConnectionBuilder()
                .WithUrl(hubUrl, options => options.AccessTokenProvider = async () =>
                {
                    var token = await _accessToken(_newConnection);
                    _newConnection = false;
                    return token;
                })
                .Build();
            foreach (var name in _commandNames)
            {
                var commandName = name;
                _connection.On<string>(commandName, json => HubClient?.OnExecuteCommandAsync(commandName, json) ?? Task.CompletedTask);
            }
            _connection.Closed += exception => HubClient?.OnDisconnectedAsync(exception) ?? Task.CompletedTask;
            await _connection.StartAsync(cancellationToken);
        }

        public Task SendCommandAsync(string commandName, ExecutorCommand command = null, CancellationToken cancellationToken = default) =>
            _connection?.State == HubConnectionState.Connected
                ? _connection.SendAsync("SendCommand", commandName, JsonConvert.SerializeObject(command), cancellationToken)
                : throw new InvalidOperationException($"Not connected to the hub: {commandName} is not sent.");
    }

    public class SignalrCommandExecutor : ISignalrCommandExecutor
    {
        private readonly IDebugHubConnection _connection;

        public SignalrCommandExecutor(IDebugHubConnection connection) => _connection = connection;

        public Task ExecuteAsync(string commandName, ExecutorCommand command, CancellationToken cancellationToken = default) =>
            _connection.SendCommandAsync(commandName, command, cancellationToken);

        public async Task ExecuteForwardExceptionAsync(string commandName, string jsonCommand, Func<Task> execute)
        {
            var commandId = string.IsNullOrEmpty(jsonCommand) ? null : JsonConvert.DeserializeObject<ExecutorCommand>(jsonCommand)?.Id;
            if (commandId == null)
            {
                await execute();
                return;
            }

            Exception error = null;
            try
            {
                await execute();
            }
            catch (Exception e)
            {
                error = new Exception(e.Message);
            }
            await ExecuteAsync(commandName, new ExecutorCommand<Exception> { Id = commandId.Value, Argument1 = error });
        }
    }
}
